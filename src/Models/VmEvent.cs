/*
 * Flattens VMware migration, creation and removal events into a JSON-friendly tree of plain
 * classes: the event's common fields plus a VirtualMachine that holds its host, the host's cluster
 * and the cluster's datacenter. Each constructor copies fields from the SDK event and sets
 * EventType from Constants. EventsHelper.GetJsonEvents picks the constructor by runtime type and
 * serializes the result. Inside this namespace, these classes take precedence over any same-named
 * types imported from VMware.Vim.
 */
using System;
using Ixtalor.Plugins.VMwareEventsDataFlow.Configuration;
using VMware.Vim;

#pragma warning disable 1591
namespace Ixtalor.Plugins.VMwareEventsDataFlow.Models
{
    public class VmEvent
    {
        /// <summary>
        /// Server-assigned event key; the strategy uses the highest key in a batch as the next
        /// cursor.
        /// </summary>
        public int Key { get; set; }

        /// <summary>
        /// One of the Constants.EventTypes strings. The constructor sets it, and an object
        /// initializer can override it, as GetJsonEvents does for DRS migrations.
        /// </summary>
        public string EventType { get; set; }

        public int ChainId { get; set; }

        /// <summary>
        /// Copied unchanged from the SDK event; the strategy stores the value from the highest-key
        /// event as the cursor time.
        /// </summary>
        public DateTime CreatedTime { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Only the network and switch references are kept, and both stay null when the event
        /// carries no Net or Dvs.
        /// </summary>
        public ManagedObjectReference Net { get; set; }

        public ManagedObjectReference Dvs { get; set; }

        public string FullFormattedMessage { get; set; }

        public string ChangeTag { get; set; }

        public VirtualMachine Vm { get; set; }

        /// <summary>
        /// Vm, SourceHost, Host, ComputeResource, SourceDatacenter and Datacenter must be non-null,
        /// because each is dereferenced directly and would throw NullReferenceException; only Net
        /// and Dvs are null-checked.
        /// </summary>
        public VmEvent(VmMigratedEvent @event)
        {
            Key = @event.Key;
            // Always the plain migration type here; DRS migrations also reach this constructor,
            // and the caller relabels them afterwards.
            EventType = Constants.EventTypes.MigratedEvent;
            ChainId = @event.ChainId;
            CreatedTime = @event.CreatedTime;
            UserName = @event.UserName;
            Net = @event.Net?.Network;
            Dvs = @event.Dvs?.Dvs;
            FullFormattedMessage = @event.FullFormattedMessage;
            ChangeTag = @event.ChangeTag;
            // Both hosts get a cluster built from the same ComputeResource, but the source host's
            // datacenter comes from SourceDatacenter and the target host's from Datacenter.
            Vm = new VirtualMachine
            {
                Id = @event.Vm.Vm.Value,
                Name = @event.Vm.Name,
                Type = @event.Vm.Vm.Type,
                SourceHost = new Host
                {
                    Id = @event.SourceHost.Host.Value,
                    Name = @event.SourceHost.Name,
                    Type = @event.SourceHost.Host.Type,
                    Cluster = new ComputeResource
                    {
                        Id = @event.ComputeResource.ComputeResource.Value,
                        Name = @event.ComputeResource.Name,
                        Type = @event.ComputeResource.ComputeResource.Type,
                        Datacenter = new Datacenter
                        {
                            Id = @event.SourceDatacenter.Datacenter.Value,
                            Type = @event.SourceDatacenter.Datacenter.Type,
                            Name = @event.SourceDatacenter.Name
                        }
                    }
                },
                TargetHost = new Host
                {
                    Id = @event.Host.Host.Value,
                    Name = @event.Host.Name,
                    Type = @event.Host.Host.Type,
                    Cluster = new ComputeResource
                    {
                        Id = @event.ComputeResource.ComputeResource.Value,
                        Name = @event.ComputeResource.Name,
                        Type = @event.ComputeResource.ComputeResource.Type,
                        Datacenter = new Datacenter
                        {
                            Id = @event.Datacenter.Datacenter.Value,
                            Type = @event.Datacenter.Datacenter.Type,
                            Name = @event.Datacenter.Name
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Created events fill only SourceHost, from the event's Host, and TargetHost stays null,
        /// which serializes as null. Vm, Host, ComputeResource and Datacenter must be non-null.
        /// </summary>
        public VmEvent(VmCreatedEvent @event)
        {
            Key = @event.Key;
            EventType = Constants.EventTypes.VmCreatedEvent;
            ChainId = @event.ChainId;
            CreatedTime = @event.CreatedTime;
            UserName = @event.UserName;
            Net = @event.Net?.Network;
            Dvs = @event.Dvs?.Dvs;
            FullFormattedMessage = @event.FullFormattedMessage;
            ChangeTag = @event.ChangeTag;
            Vm = new VirtualMachine
            {
                Id = @event.Vm.Vm.Value,
                Name = @event.Vm.Name,
                Type = @event.Vm.Vm.Type,
                SourceHost = new Host
                {
                    Id = @event.Host.Host.Value,
                    Name = @event.Host.Name,
                    Type = @event.Host.Host.Type,
                    Cluster = new ComputeResource
                    {
                        Id = @event.ComputeResource.ComputeResource.Value,
                        Name = @event.ComputeResource.Name,
                        Type = @event.ComputeResource.ComputeResource.Type,
                        Datacenter = new Datacenter
                        {
                            Id = @event.Datacenter.Datacenter.Value,
                            Type = @event.Datacenter.Datacenter.Type,
                            Name = @event.Datacenter.Name
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Same mapping and non-null requirements as the VmCreatedEvent constructor; only EventType
        /// differs.
        /// </summary>
        public VmEvent(VmRemovedEvent @event)
        {
            Key = @event.Key;
            EventType = Constants.EventTypes.VmRemovedEvent;
            ChainId = @event.ChainId;
            CreatedTime = @event.CreatedTime;
            UserName = @event.UserName;
            Net = @event.Net?.Network;
            Dvs = @event.Dvs?.Dvs;
            FullFormattedMessage = @event.FullFormattedMessage;
            ChangeTag = @event.ChangeTag;
            Vm = new VirtualMachine
            {
                Id = @event.Vm.Vm.Value,
                Name = @event.Vm.Name,
                Type = @event.Vm.Vm.Type,
                SourceHost = new Host
                {
                    Id = @event.Host.Host.Value,
                    Name = @event.Host.Name,
                    Type = @event.Host.Host.Type,
                    Cluster = new ComputeResource
                    {
                        Id = @event.ComputeResource.ComputeResource.Value,
                        Name = @event.ComputeResource.Name,
                        Type = @event.ComputeResource.ComputeResource.Type,
                        Datacenter = new Datacenter
                        {
                            Id = @event.Datacenter.Datacenter.Value,
                            Type = @event.Datacenter.Datacenter.Type,
                            Name = @event.Datacenter.Name
                        }
                    }
                }
            };
        }
    }

    /// <summary>
    /// Cluster level of the tree, with Datacenter as its parent.
    /// </summary>
    public class ComputeResource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public Datacenter Datacenter { get; set; }
    }

    /// <summary>
    /// Host level; Cluster links it to its compute resource.
    /// </summary>
    public class Host
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public ComputeResource Cluster { get; set; }
    }

    /// <summary>
    /// Id and Type come from the VM's managed object reference Value and Type, and Name comes from
    /// the event argument.
    /// </summary>
    public class VirtualMachine
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Set only by the migration constructor.
        /// </summary>
        public Host TargetHost { get; set; }
        public Host SourceHost { get; set; }
    }
    /// <summary>
    /// Leaf of the tree, with no parent link.
    /// </summary>
    public class Datacenter
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
