using System;
using System.Collections.Generic;
using Ixtalor.Plugins.VMwareEventsDataFlow.Models;
using VMware.Vim;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.Services
{
    /// <summary>
    /// Queries virtual-machine events from the server. Each call opens its own session.
    /// </summary>
    public interface IVMwareEventsService
    {
        /// <summary>
        /// Gets last event from initialized collection
        /// </summary>
        /// <param name="requestData">VMware request data</param>
        /// <param name="timeout">Request timeout; Milliseconds.</param>
        /// <returns>VMware event</returns>
        Event GetLastEvent(RequestData requestData, int timeout);

        /// <summary>
        /// Gets all events from initialized collection which starts from specified event ID
        /// </summary>
        /// <param name="requestData">VMware request data</param>
        /// <param name="lastEventId">Last event ID</param>
        /// <param name="lastEventDateTime">Last event date time</param>
        /// <param name="timeout">Request timeout; Milliseconds.</param>
        /// <returns>VMware events</returns>
        IEnumerable<Event> GetEventsStartsFromId(RequestData requestData, long lastEventId, DateTime lastEventDateTime, int timeout);
    }
}
