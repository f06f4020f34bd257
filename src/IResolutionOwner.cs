/*
 * Exposes readable screen and window sizes for resolution statistics to sample.
 */
using DeepL.Utilities;

namespace DeepL.ViewModels.Statistics
{
    public interface IResolutionOwner
    {
        IReadable<Utilities.Geometry.Size> ScreenSize { get; }
        IReadable<Utilities.Geometry.Size> WindowSize { get; }
    }
}
