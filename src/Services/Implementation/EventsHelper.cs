/*
 * Two helpers around the VMware SDK: one opens an authenticated session and returns its
 * EventManager, and the other turns a list of SDK events into the JSON body that
 * StreamDataCollectorApiHttpService pushes. Only migration, DRS migration, creation and removal
 * events are serialized; anything else in the list is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Ixtalor.Plugins.VMwareEventsDataFlow.Models;
using Newtonsoft.Json;
using VMware.Vim;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.Services.Implementation
{
    public static class EventsHelper
    {
        /// <summary>
        /// The caller owns the returned session and must log out through EventManager.Client, as
        /// VMwareEventsService does in its finally blocks.
        /// </summary>
        public static EventManager GetEventManager(RequestData requestData,
            int timeout)
        {
            var client = new VimClientImpl
            {
                IgnoreServerCertificateErrors = false, 
                ServiceTimeout = timeout
            };
            
            // ServiceUri must be a bare host, optionally with a port, because the scheme and /sdk
            // path are added here.
            client.Connect($"https://{requestData.ServiceUri}/sdk");
            client.Login(requestData.Login, requestData.Password);

            return new EventManager(client, client.ServiceContent.EventManager);
        }

        public static StringContent GetJsonEvents(IList events)
        {
            var vmEvents = new List<string>();
            foreach (var @event in events)
            {
                VmEvent vmEvent = null;
                // DrsVmMigratedEvent is tested before VmMigratedEvent because it converts to that
                // type and would otherwise be labelled a plain migration.
                if (@event is DrsVmMigratedEvent drsVmMigratedEvent)
                {
                    vmEvent = new VmEvent(drsVmMigratedEvent) {EventType = Configuration.Constants.EventTypes.DrsVmMigratedEvent};
                }
                else if (@event is VmMigratedEvent vmMigratedEvent)
                {
                    vmEvent = new VmEvent(vmMigratedEvent);
                }
                else if (@event is VmCreatedEvent vmCreatedEvent)
                {
                    vmEvent = new VmEvent(vmCreatedEvent);
                }
                else if (@event is VmRemovedEvent vmRemovedEvent)
                {
                    vmEvent = new VmEvent(vmRemovedEvent);
                }

                if (vmEvent != null)
                {
                    vmEvents.Add(JsonConvert.SerializeObject(vmEvent, Formatting.Indented));
                }
            }

            // Example: two serialized events give "[\n{...},\n{...}\n]", and none give "[\n\n]",
            // which is still a valid empty JSON array.
            return new StringContent($"[\n{string.Join(",\n", vmEvents)}\n]", Encoding.UTF8, "application/json");
        }
    }
}
