/*
 * Helpers over the task's Config: one picks the operation timeout, and the other copies the event
 * cursor into a Result that Run updates and returns.
 */
using Microsoft.Extensions.Logging;
using Ixtalor.Plugins.VMwareEventsDataFlow.Models;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.Extensions
{
    public static class ConfigExtensions
    {
        /// <summary>
        /// Example: with defaultValue int.MaxValue, a Timeout of 5000 returns 5000 and logs the
        /// override, while a Timeout of 0 or -1 returns int.MaxValue with no log.
        /// </summary>
        public static int GetTaskTimeout(this Config config, int defaultValue, ILogger logger)
        {
            // Default timeout
            var timeout = defaultValue;

            var configTimeout = config.Timeout;
            // Zero or negative values keep the default.
            if (configTimeout > 0)
            {
                timeout = configTimeout;
                logger.LogInformation("Task configuration overrides default operation timeout "
                                      + $"from {defaultValue} milliseconds to {configTimeout} milliseconds.");
            }

            return timeout;
        }

        public static Result ToResult(this Config config)
        {
            return new Result
            {
                LastEventId = config.LastEventId,
                LastEventDateTime = config.LastEventDateTime,
            };
        }
    }
}
