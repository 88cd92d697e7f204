// Stand-in for the plugin host's contract (the maker's, served by no registry): the members this plugin calls.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Ixtalor.Plugins.Abstractions.Extensions
{
    /// <summary>
    /// Converts task variables to a typed object and a result back to variables.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Maps variables by name; strings and numbers are converted to the property types.
        /// </summary>
        public static T ToObject<T>(this IDictionary<string, object> variables)
        {
            return JObject.FromObject(variables).ToObject<T>();
        }

        /// <summary>
        /// Maps an object's public properties to variables by name.
        /// </summary>
        public static IDictionary<string, object> ToDictionary(this object value)
        {
            return JObject.FromObject(value).ToObject<Dictionary<string, object>>();
        }
    }
}
