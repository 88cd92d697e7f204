/*
 * Reads VMware events through short-lived sessions. Each call opens a session via
 * EventsHelper.GetEventManager, runs its query and logs out in a finally block, so the session
 * closes even when the query throws. GetLastEvent supplies the first-run cursor, and
 * GetEventsStartsFromId supplies the regular batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtalor.Plugins.VMwareEventsDataFlow.Models;
using VMware.Vim;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.Services.Implementation
{
    public class VMwareEventsService : IVMwareEventsService
    {
        /// <summary>
        /// Server-side cap on the number of events one query returns.
        /// </summary>
        private const int MaxEventsCount = 100;

        public VMwareEventsService()
        {
        }

        /// <inheritdoc />
        public Event GetLastEvent(RequestData requestData, int timeout)
        {
            var eventManager = EventsHelper.GetEventManager(requestData, timeout);
            try
            {
                // Refreshes the collector's properties from the server before LatestEvent is read.
                eventManager.UpdateViewData();

                return eventManager.LatestEvent;
            }
            finally
            {
                eventManager.Client.Logout();
            }
        }

        /// <inheritdoc />
        public IEnumerable<Event> GetEventsStartsFromId(
            RequestData requestData,
            long lastEventId,
            DateTime lastEventDateTime,
            int timeout)
        {
            var eventManager = EventsHelper.GetEventManager(requestData, timeout);

            // BeginTime narrows the server query by time, and the key filter below then drops the
            // cursor event and anything older.
            var eventFilterSpec = new EventFilterSpec
            {
                Time = new EventFilterSpecByTime {BeginTime = lastEventDateTime},
                EventTypeId = new[]
                {
                    Configuration.Constants.EventTypes.MigratedEvent,
                    Configuration.Constants.EventTypes.HostAddedEvent,
                    Configuration.Constants.EventTypes.HostRemovedEvent,
                    Configuration.Constants.EventTypes.VmCreatedEvent,
                    Configuration.Constants.EventTypes.VmRemovedEvent,
                    Configuration.Constants.EventTypes.DrsVmMigratedEvent
                },
                MaxCount = MaxEventsCount
            };

            try
            {
                // ToList evaluates the filter before the finally block logs out. Example: with
                // cursor 500 and returned keys 498, 500 and 503, only 503 is kept.
                return eventManager.QueryEvents(eventFilterSpec).Where(val => val.Key > lastEventId).ToList();
            }
            finally
            {
                eventManager.Client.Logout();
            }
        }
    }
}
