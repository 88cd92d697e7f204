using System;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.Models
{
    /// <summary>
    /// Task variables for one run. LastEventId and LastEventDateTime carry the cursor between runs.
    /// </summary>
    public class Config
    {
        public string StreamKey { get; set; }

        public string ApiUri { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public long UserspaceId { get; set; }

        /// <summary>
        /// EventsCount is not read by this plugin.
        /// </summary>
        public int EventsCount { get; set; }

        public long? LastEventId { get; set; }

        public DateTime? LastEventDateTime { get; set; }

        /// <summary>
        /// Operation timeout; Milliseconds.
        /// </summary>
        public int Timeout { get; set; }
    }
}
