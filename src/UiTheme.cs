/*
 * Light and dark interface themes, with Unknown as the zero default.
 */
namespace DeepL.ViewModels.Statistics
{
    public enum UiTheme
    {
        Unknown,
        Light,
        Dark
    }
}
