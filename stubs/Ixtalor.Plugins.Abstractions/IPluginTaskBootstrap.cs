// Stand-in for the plugin host's contract (the maker's, served by no registry): the members this plugin calls.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ixtalor.Plugins.Abstractions.Models;

namespace Ixtalor.Plugins.Abstractions
{
    /// <summary>
    /// Entry point that the host finds in a plugin: names the task and registers its services.
    /// </summary>
    public interface IPluginTaskBootstrap
    {
        /// <summary>
        /// The task's name, command and strategy type.
        /// </summary>
        PluginTask PluginTask { get; }

        /// <summary>
        /// Registers the strategy and its services with the host's container.
        /// </summary>
        void RegisterServiceProvider(IServiceCollection services, IConfiguration configuration);
    }
}
