// Stand-in for the vSphere SDK (VMware.Vim, served by no registry): the query filter this plugin sets.
using System;

namespace VMware.Vim
{
    /// <summary>
    /// Which events a query returns: from a time on, of the listed type ids, up to a count.
    /// </summary>
    public class EventFilterSpec
    {
        public EventFilterSpecByTime Time { get; set; }

        public string[] EventTypeId { get; set; }

        public int? MaxCount { get; set; }
    }

    public class EventFilterSpecByTime
    {
        /// <summary>
        /// Inclusive lower bound of CreatedTime.
        /// </summary>
        public DateTime? BeginTime { get; set; }
    }
}
