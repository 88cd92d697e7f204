/*
 * Connection details passed to EventsHelper.GetEventManager for each VMware session.
 */
namespace Ixtalor.Plugins.VMwareEventsDataFlow.Models
{
    public class RequestData
    {
        public string ServiceUri { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }
}
