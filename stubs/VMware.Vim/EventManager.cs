// Stand-in for the vSphere SDK (VMware.Vim, served by no registry): the event manager's view and query,
// answered from the inventory that VimClientImpl.Connect read.
using System.Linq;

namespace VMware.Vim
{
    /// <summary>
    /// The server's event log.
    /// </summary>
    public class EventManager
    {
        private readonly VimClientImpl _client;

        public EventManager(VimClientImpl client, ManagedObjectReference reference)
        {
            _client = client;
        }

        /// <summary>
        /// The session this view reads through.
        /// </summary>
        public VimClientImpl Client => _client;

        /// <summary>
        /// The event with the highest key, as of the last UpdateViewData; null when there is none.
        /// </summary>
        public Event LatestEvent { get; private set; }

        public void UpdateViewData()
        {
            LatestEvent = _client.Events.OrderByDescending(e => e.Key).FirstOrDefault();
        }

        /// <summary>
        /// The events that match the filter, oldest first, at most MaxCount of them.
        /// </summary>
        public Event[] QueryEvents(EventFilterSpec filter)
        {
            return _client.Events
                .Where(e => filter.Time?.BeginTime == null || e.CreatedTime >= filter.Time.BeginTime)
                .Where(e => filter.EventTypeId == null || filter.EventTypeId.Contains("vim.event." + e.GetType().Name))
                .OrderBy(e => e.CreatedTime)
                .ThenBy(e => e.Key)
                .Take(filter.MaxCount ?? int.MaxValue)
                .ToArray();
        }
    }
}
