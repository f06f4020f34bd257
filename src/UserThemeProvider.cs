/*
 * Translates the theme reported by an IUiThemeProvider into the UserUiTheme that statistics use,
 * reading it afresh on each property access.
 */
using DeepL.Models.Statistics;
using DeepL.Models.Statistics.Enricher;
using JetBrains.Annotations;

namespace DeepL.ViewModels.Statistics
{
    [InternalAPI]
    internal class UserThemeProvider: IUserThemeProvider
    {
        private readonly IUiThemeProvider uiThemeProvider;

        /// <summary>
        /// Any value other than Light or Dark, including Unknown or an undefined enum value, maps
        /// to UserUiTheme.Unknown.
        /// </summary>
        public UserUiTheme UserUiTheme
            => uiThemeProvider.UiTheme switch
               {
                   UiTheme.Light => UserUiTheme.Light,
                   UiTheme.Dark => UserUiTheme.Dark,
                   _ => UserUiTheme.Unknown
               };

        public UserThemeProvider(IUiThemeProvider uiThemeProvider)
        {
            this.uiThemeProvider = uiThemeProvider;
        }        
    }

    public interface IUiThemeProvider
    {
        UiTheme UiTheme { get; }
    }
}
