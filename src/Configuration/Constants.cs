/*
 * Holds the userspace header name sent with each push, and the VMware event type identifiers used
 * both to filter the event query and to tag serialized events.
 */
namespace Ixtalor.Plugins.VMwareEventsDataFlow.Configuration
{
    public static class Constants
    {
        public const string UserspaceHeader = "X-Ixlevio-Userspace-Id";

        public static class EventTypes
        {
            public const string MigratedEvent = "vim.event.VmMigratedEvent";
            public const string HostAddedEvent = "vim.event.HostAddedEvent";
            public const string HostRemovedEvent = "vim.event.HostRemovedEvent";
            public const string VmCreatedEvent = "vim.event.VmCreatedEvent";
            public const string VmRemovedEvent = "vim.event.VmRemovedEvent";
            /// <summary>
            /// DRS migrations go through the plain migration constructor, and this value is applied
            /// to them afterwards.
            /// </summary>
            public const string DrsVmMigratedEvent = "vim.event.DrsVmMigratedEvent";
        }
    }
}
