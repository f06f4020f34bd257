/*
 * A read-only holder of one value, such as a screen or window size.
 */
namespace DeepL.Utilities
{
    public interface IReadable<T>
    {
        T Value { get; }
    }
}
