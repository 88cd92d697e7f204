/*
 * Event cursor that Run returns; its names match Config's cursor properties.
 */
using System;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.Models
{
    public class Result
    {
        public long? LastEventId { get; set; }

        public DateTime? LastEventDateTime { get; set; }
    }
}
