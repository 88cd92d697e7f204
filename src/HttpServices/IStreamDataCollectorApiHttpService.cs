using System.Collections;
using System.Threading.Tasks;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.HttpServices
{
    /// <summary>
    /// Sink for forwarded events. An empty list is a no-op, and a failed post throws.
    /// </summary>
    public interface IStreamDataCollectorApiHttpService
    {
        /// <summary>
        /// Sends collected events to streamKey
        /// </summary>
        /// <param name="streamKey">API streamKey</param>
        /// <param name="events">VMware events</param>
        /// <param name="userspaceId"></param>
        /// <returns></returns>
        Task PushEvents(string streamKey, IList events, long userspaceId);
    }
}
