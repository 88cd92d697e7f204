// Stand-in for the vSphere SDK (VMware.Vim, served by no registry): the event types and members this plugin reads.
using System;

namespace VMware.Vim
{
    /// <summary>
    /// A typed reference to a server-side object, such as a VM or a host.
    /// </summary>
    public class ManagedObjectReference
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// The name of an object an event refers to, beside its reference.
    /// </summary>
    public abstract class EntityEventArgument
    {
        public string Name { get; set; }
    }

    public class VmEventArgument : EntityEventArgument
    {
        public ManagedObjectReference Vm { get; set; }
    }

    public class HostEventArgument : EntityEventArgument
    {
        public ManagedObjectReference Host { get; set; }
    }

    public class ComputeResourceEventArgument : EntityEventArgument
    {
        public ManagedObjectReference ComputeResource { get; set; }
    }

    public class DatacenterEventArgument : EntityEventArgument
    {
        public ManagedObjectReference Datacenter { get; set; }
    }

    public class NetworkEventArgument : EntityEventArgument
    {
        public ManagedObjectReference Network { get; set; }
    }

    public class DvsEventArgument : EntityEventArgument
    {
        public ManagedObjectReference Dvs { get; set; }
    }

    /// <summary>
    /// An event logged by the server. Its type id is "vim.event." and the class name.
    /// </summary>
    public class Event
    {
        public int Key { get; set; }

        public int ChainId { get; set; }

        public DateTime CreatedTime { get; set; }

        public string UserName { get; set; }

        public string FullFormattedMessage { get; set; }

        public string ChangeTag { get; set; }

        public VmEventArgument Vm { get; set; }

        public HostEventArgument Host { get; set; }

        public ComputeResourceEventArgument ComputeResource { get; set; }

        public DatacenterEventArgument Datacenter { get; set; }

        public NetworkEventArgument Net { get; set; }

        public DvsEventArgument Dvs { get; set; }
    }

    /// <summary>
    /// A VM moved from SourceHost in SourceDatacenter to Host in Datacenter.
    /// </summary>
    public class VmMigratedEvent : Event
    {
        public HostEventArgument SourceHost { get; set; }

        public DatacenterEventArgument SourceDatacenter { get; set; }
    }

    /// <summary>
    /// A migration that the cluster's resource scheduler made.
    /// </summary>
    public class DrsVmMigratedEvent : VmMigratedEvent
    {
    }

    public class VmCreatedEvent : Event
    {
    }

    public class VmRemovedEvent : Event
    {
    }

    public class HostAddedEvent : Event
    {
    }

    public class HostRemovedEvent : Event
    {
    }
}
