/*
 * Reports the user's theme as a statistics value: Unknown, Light or Dark.
 */
namespace DeepL.Models.Statistics.Enricher
{
    public interface IUserThemeProvider
    {
        UserUiTheme UserUiTheme { get; }
    }
}
