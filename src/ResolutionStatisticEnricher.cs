/*
 * Writes the current screen and window sizes into a statistic's client information, reading both
 * sizes from the resolution owner afresh at each Enrich call.
 */
using System;
using DeepL.Models.Statistics;
using DeepL.Utilities.Geometry;
using JetBrains.Annotations;

namespace DeepL.ViewModels.Statistics
{
    [InternalAPI]
    internal sealed class ResolutionStatisticEnricher : IStatisticEnricher, IDisposable
    {
        private readonly IResolutionOwner resolutionOwner;
        
        public ResolutionStatisticEnricher(IResolutionOwner resolutionOwner)
        {
            this.resolutionOwner = resolutionOwner;
        }

        public void Enrich(Statistic statistic)
        {
            // Replaces any resolution information already on the statistic rather than merging
            // with it.
            statistic.ClientInformation.ResolutionInformation = GetResolutionInformation();
        }

        private ResolutionInformation GetResolutionInformation()
            => new ResolutionInformation
               {
                   ScreenInfo = GetSize(resolutionOwner.ScreenSize.Value),
                   WindowInfo = GetSize(resolutionOwner.WindowSize.Value)
               };

        /// <summary>
        /// A null size becomes Size.Empty instead of failing; otherwise width and height pass
        /// through Convert.ToInt32 into a new Size.
        /// </summary>
        private static Size GetSize(Size size)
            => size is not null
                ? new Size(Convert.ToInt32(size.Width), Convert.ToInt32(size.Height))
                : Size.Empty;

        public void Dispose()
        {
            // nothing to dispose
        }
    }
}
