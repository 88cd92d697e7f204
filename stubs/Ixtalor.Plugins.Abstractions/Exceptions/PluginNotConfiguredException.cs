// Stand-in for the plugin host's contract (the maker's, served by no registry): the members this plugin calls.
using System;

namespace Ixtalor.Plugins.Abstractions.Exceptions
{
    /// <summary>
    /// Thrown by a run whose task variables lack a required value.
    /// </summary>
    public class PluginNotConfiguredException : Exception
    {
        public PluginNotConfiguredException()
            : base("The plugin task is not configured.")
        {
        }
    }
}
