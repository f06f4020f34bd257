/*
 * Checks the resolution enricher and the theme provider against fixed inputs built from small
 * records that implement the host interfaces.
 */
using DeepL.Models.Statistics;
using DeepL.Utilities;
using DeepL.Utilities.Geometry;
using DeepL.ViewModels.Statistics;
using Xunit;

namespace DeepL.Tests.Windows.ViewModels.Statistics
{
    public class EnricherTests
    {
        private sealed record Readable<T>(T Value) : IReadable<T>;

        private sealed record ResolutionOwner(IReadable<Size> ScreenSize, IReadable<Size> WindowSize)
            : IResolutionOwner;

        private sealed record ThemeProvider(UiTheme UiTheme) : IUiThemeProvider;

        [Fact]
        public void EnrichRoundsSizesAndReportsNullAsEmpty()
        {
            // The window readable holds null, to cover a size that is not available.
            var enricher = new ResolutionStatisticEnricher(
                new ResolutionOwner(new Readable<Size>(new Size(1280.6, 720.4)), new Readable<Size>(null)));
            var statistic = new Statistic();

            enricher.Enrich(statistic);

            var screen = statistic.ClientInformation.ResolutionInformation.ScreenInfo;
            // The screen sizes are rounded to whole numbers: 1280.6 becomes 1281 and 720.4 becomes
            // 720.
            Assert.Equal((1281d, 720d), (screen.Width, screen.Height));
            // A null window size is reported as the shared Size.Empty instance itself, not as a
            // new zero size.
            Assert.Same(Size.Empty, statistic.ClientInformation.ResolutionInformation.WindowInfo);
        }

        /// <summary>
        /// Each client UiTheme must map to the UserUiTheme of the same name, Unknown included.
        /// </summary>
        [Theory]
        [InlineData(UiTheme.Light, UserUiTheme.Light)]
        [InlineData(UiTheme.Dark, UserUiTheme.Dark)]
        [InlineData(UiTheme.Unknown, UserUiTheme.Unknown)]
        public void ThemeProviderReportsClientTheme(UiTheme theme, UserUiTheme expected)
            => Assert.Equal(expected, new UserThemeProvider(new ThemeProvider(theme)).UserUiTheme);
    }
}
