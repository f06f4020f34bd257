/*
 * An immutable width and height in doubles; Empty is one shared zero-size instance, so tests can
 * compare it by reference.
 */
namespace DeepL.Utilities.Geometry
{
    public class Size
    {
        public static Size Empty { get; } = new Size(0, 0);

        public Size(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }
}
