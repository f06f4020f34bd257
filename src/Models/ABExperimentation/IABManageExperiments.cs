/*
 * Exposes a task that completes when the host is ready for statistics.
 */
using System.Threading.Tasks;

namespace DeepL.Models.ABExperimentation
{
    public interface IABManageExperiments
    {
        Task RpcReady { get; }
    }
}
