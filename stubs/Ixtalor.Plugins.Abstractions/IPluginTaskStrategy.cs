// Stand-in for the plugin host's contract (the maker's, served by no registry): the members this plugin calls.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtalor.Plugins.Abstractions
{
    /// <summary>
    /// One run of a task. The returned values are handed back as variables on the next run.
    /// </summary>
    public interface IPluginTaskStrategy
    {
        Task<IDictionary<string, object>> Run(
            IDictionary<string, object> variables,
            IEnumerable<string> securedVariables,
            CancellationToken cancellationToken);
    }
}
