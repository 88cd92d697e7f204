/*
 * Registers the plugin with the host. PluginTask names the plugin and points to PluginTaskStrategy
 * as the type to run. RegisterServiceProvider wires up the strategy, the VMware and push services,
 * and Settings bound from the supplied configuration, so StreamDataCollectorApiHttpService can
 * read BaseUri.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ixtalor.Plugins.Abstractions;
using Ixtalor.Plugins.Abstractions.Models;
using Ixtalor.Plugins.VMwareEventsDataFlow.HttpServices;
using Ixtalor.Plugins.VMwareEventsDataFlow.HttpServices.Implementation;
using Ixtalor.Plugins.VMwareEventsDataFlow.Models;
using Ixtalor.Plugins.VMwareEventsDataFlow.Services;
using Ixtalor.Plugins.VMwareEventsDataFlow.Services.Implementation;

namespace Ixtalor.Plugins.VMwareEventsDataFlow
{
    public class PluginTaskBootstrap : IPluginTaskBootstrap
    {
        private const string Name = "VMware - Events Data Flow";

        /// <summary>
        /// Command key for the task; PluginTask builds a new descriptor with it on every access.
        /// </summary>
        private const string Command = "vmwareEventsDataFlow";

        /// <inheritdoc />
        public PluginTask PluginTask => new PluginTask(Name, Command, typeof(PluginTaskStrategy));

        /// <inheritdoc />
        public void RegisterServiceProvider(IServiceCollection services, IConfiguration configuration)
        {
            //Task execution Strategy
            services.AddTransient<PluginTaskStrategy>();

            //Services
            services.AddScoped<IStreamDataCollectorApiHttpService, StreamDataCollectorApiHttpService>();
            services.AddScoped<IVMwareEventsService, VMwareEventsService>();

            // Plugin settings
            services.Configure<Settings>(configuration);
        }
    }
}
