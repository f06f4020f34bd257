using System.Runtime.CompilerServices;
using DeepL.ViewModels.Statistics;

// change visibility of used internal class
// https://docs.microsoft.com/en-us/dotnet/standard/assembly/friend
[assembly: InternalsVisibleTo("DeepL.Tests.IntegrationTests")]
[assembly: InternalsVisibleTo("DeepL.Tests.Windows.ViewModels.Statistics")]

namespace DeepL.ViewModels.Statistics
{
    internal class AssemblyInfo
    {
    }
}
