// Stand-in for the plugin host's contract (the maker's, served by no registry): the members this plugin calls.
using System;

namespace Ixtalor.Plugins.Abstractions.Models
{
    /// <summary>
    /// A task as the host lists it: its name, the command that runs it and the strategy to resolve.
    /// </summary>
    public class PluginTask
    {
        public PluginTask(string name, string command, Type strategyType)
        {
            Name = name;
            Command = command;
            StrategyType = strategyType;
        }

        public string Name { get; }

        public string Command { get; }

        public Type StrategyType { get; }
    }
}
