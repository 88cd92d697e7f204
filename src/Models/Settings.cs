/*
 * Bound from configuration; the default applies when BaseUri is not set.
 */
namespace Ixtalor.Plugins.VMwareEventsDataFlow.Models
{
    public class Settings
    {
        public string BaseUri { get; set; } = "http://localhost";
    }
}
