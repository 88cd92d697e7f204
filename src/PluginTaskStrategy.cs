/*
 * Runs one polling cycle of the VMware event flow. Run reads the task variables into Config and
 * requires the API URI, login, password and stream key. On a first run it only seeds the cursor;
 * otherwise it queries events newer than the cursor, moves the cursor to the highest key found and
 * pushes the batch. The cursor comes back as a dictionary built from Result, so a run that throws
 * returns no advanced cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ixtalor.Plugins.Abstractions;
using Ixtalor.Plugins.Abstractions.Exceptions;
using Ixtalor.Plugins.Abstractions.Extensions;
using Ixtalor.Plugins.VMwareEventsDataFlow.Extensions;
using Ixtalor.Plugins.VMwareEventsDataFlow.HttpServices;
using Ixtalor.Plugins.VMwareEventsDataFlow.Models;
using Ixtalor.Plugins.VMwareEventsDataFlow.Services;

namespace Ixtalor.Plugins.VMwareEventsDataFlow
{
    public class PluginTaskStrategy : IPluginTaskStrategy
    {
        /// <summary>
        /// Without a positive Timeout in config, VMware calls get int.MaxValue milliseconds,
        /// roughly 24.8 days.
        /// </summary>
        private const int DefaultOperationTimeout = int.MaxValue;

        private readonly IStreamDataCollectorApiHttpService _streamDataCollectorApiHttpService;
        private readonly IVMwareEventsService _vMwareEventsService;
        private readonly ILogger<PluginTaskStrategy> _logger;

        /// <inheritdoc />
        public PluginTaskStrategy(
            IStreamDataCollectorApiHttpService streamDataCollectorApiHttpService,
            IVMwareEventsService vMwareEventsService,
            ILogger<PluginTaskStrategy> logger)
        {
            _streamDataCollectorApiHttpService = streamDataCollectorApiHttpService;
            _vMwareEventsService = vMwareEventsService;
            _logger = logger;
        }

        /// <inheritdoc />
        public async Task<IDictionary<string, object>> Run(
            IDictionary<string, object> variables,
            IEnumerable<string> securedVariables,
            CancellationToken cancellationToken)
        {
            var config = variables.ToObject<Config>();
            
            // Last call result
            var result = config.ToResult();

            var streamKey = config.StreamKey;
            var serviceUri = config.ApiUri;
            var login = config.Login;
            var password = config.Password;
            var userspaceId = config.UserspaceId;
            
            // Check configuration
            if (string.IsNullOrWhiteSpace(serviceUri)
                || string.IsNullOrWhiteSpace(login)
                || string.IsNullOrWhiteSpace(password)
                || string.IsNullOrWhiteSpace(streamKey))
            {
                // A blank URI, login, password or stream key stops the run before any connection
                // is attempted.
                throw new PluginNotConfiguredException();
            }

            var requestData = new RequestData {ServiceUri = serviceUri, Login = login, Password = password};
            
            var timeout = config.GetTaskTimeout(DefaultOperationTimeout, _logger);

            // A first run only records the newest event as the cursor and returns, so nothing is
            // pushed and only events after that point are ever sent.
            if (IsFirstRun(result, requestData, timeout))
            {
                return result.ToDictionary();
            }

            _logger.LogInformation("Retrieving VMware events...");
            
            // ToList runs the query once, because Any, Max, FirstOrDefault and Count below all
            // walk this list.
            var events = GetVMwareEvents(requestData, config.LastEventId, config.LastEventDateTime, timeout).ToList();

            // If any events found
            if (events.Any())
            {
                // The cursor moves to the highest key even when that event is a host event that
                // GetJsonEvents later drops. Example: keys 503, 507 and 505 give LastEventId 507
                // with event 507's CreatedTime.
                var maxKey = events.Max(val => val.Key);
                result.LastEventId = maxKey;
                result.LastEventDateTime = events.FirstOrDefault(t => t.Key == maxKey)?.CreatedTime;
            }
            else
            {
                // Returns the unchanged input cursor, so the next run queries from the same point.
                _logger.LogInformation($"No events with ID >= {config.LastEventId} are found.");
                return result.ToDictionary();
            }

            _logger.LogInformation($"Events received: {events.Count}. "
                                   + $"Last event ID: {result.LastEventId}. "
                                   + $"Last event time: {result.LastEventDateTime}");

            // If the push throws, Run throws too, and the advanced cursor is not returned.
            await _streamDataCollectorApiHttpService.PushEvents(streamKey, events, userspaceId);

            return result.ToDictionary();
        }

        /// <summary>
        /// Checks whether this is the first run; if so, sets the cursor at the latest event
        /// </summary>
        /// <param name="result">Last call result</param>
        /// <param name="requestData">VMware request data</param>
        /// <param name="timeout">Request timeout; Milliseconds.</param>
        /// <returns>Is first run</returns>
        private bool IsFirstRun(Result result, RequestData requestData, int timeout)
        {
            // Nothing to do for now
            if(result.LastEventId != null)
                return false;
            
            // Get last event and exit
            _logger.LogInformation("Task configuration last event ID is not set. Receiving last event from VMwareApi.");
            // Opens a separate VMware session just to read the newest event.
            var lastEvent = _vMwareEventsService.GetLastEvent(requestData, timeout);
            if (lastEvent != null)
            {
                result.LastEventId = lastEvent.Key;
                result.LastEventDateTime = lastEvent.CreatedTime;
                _logger.LogInformation($"Last received event ID: {lastEvent.Key}.");
                return true;
            }
            else
            {
                // LastEventId stays null, so later runs take this path again until some event
                // exists.
                _logger.LogInformation("No events are found.");
                return true;
            }
        }

        /// <summary>
        /// If either half of the cursor is missing, the result is an empty list; with an ID but no
        /// time, every run queries nothing and returns the cursor unchanged.
        /// </summary>
        private IEnumerable<VMware.Vim.Event> GetVMwareEvents(
            RequestData requestData,
            long? lastEventId,
            DateTime? lastEventDateTime,
            int timeout)
        {
            if (lastEventId == null || lastEventDateTime == null)
                return Array.Empty<VMware.Vim.Event>().ToList();
            
            return _vMwareEventsService.GetEventsStartsFromId(requestData, lastEventId.Value, lastEventDateTime.Value, timeout);
        }
    }
}
