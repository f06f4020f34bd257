/*
 * Statistic carries a send flag and client information whose ResolutionInformation stays null
 * until something sets screen and window sizes; UserUiTheme lists the theme values reported with
 * it.
 */
namespace DeepL.Models.Statistics
{
    public class Statistic
    {
        public ClientInformation ClientInformation { get; } = new ClientInformation();

        public bool ShouldBeSent { get; set; }
    }

    public class ClientInformation
    {
        public ResolutionInformation ResolutionInformation { get; set; }
    }

    public class ResolutionInformation
    {
        public Utilities.Geometry.Size ScreenInfo { get; set; }
        public Utilities.Geometry.Size WindowInfo { get; set; }
    }

    public enum UserUiTheme
    {
        Unknown,
        Light,
        Dark
    }
}
