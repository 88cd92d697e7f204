// Stand-in for the vSphere SDK (VMware.Vim, served by no registry) and for the vCenter server behind it.
// The server is not rebuilt: Connect("https://{host}/sdk") reads that server's inventory (user, password
// and logged events) from {host}.json in the folder named by VIM_STANDIN_DIR, the current folder when unset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace VMware.Vim
{
    /// <summary>
    /// A session with one server.
    /// </summary>
    public class VimClientImpl
    {
        private static readonly JsonSerializerOptions JsonOptions = new() {PropertyNameCaseInsensitive = true};

        private string _userName;

        private string _password;

        private IReadOnlyList<Event> _events;

        private bool _loggedIn;

        /// <summary>
        /// Held only: the stand-in has no certificate.
        /// </summary>
        public bool IgnoreServerCertificateErrors { get; set; }

        /// <summary>
        /// Held only: the stand-in answers at once. Milliseconds.
        /// </summary>
        public int ServiceTimeout { get; set; }

        public ServiceContent ServiceContent { get; private set; }

        /// <summary>
        /// The server's events; readable only while logged in.
        /// </summary>
        internal IReadOnlyList<Event> Events =>
            _loggedIn ? _events : throw new InvalidOperationException("The session is not logged in.");

        /// <summary>
        /// Opens the server at url; throws as an unreachable server does when it has no inventory file.
        /// </summary>
        public void Connect(string url)
        {
            var host = new Uri(url).Host;
            var path = Path.Combine(Environment.GetEnvironmentVariable("VIM_STANDIN_DIR") ?? ".", host + ".json");
            if (!File.Exists(path))
                throw new HttpRequestException($"No server answers at {url}.");

            using var inventory = JsonDocument.Parse(File.ReadAllText(path));
            var root = inventory.RootElement;
            _userName = root.GetProperty("UserName").GetString();
            _password = root.GetProperty("Password").GetString();
            _events = root.GetProperty("Events").EnumerateArray().Select(ReadEvent).ToList();
            ServiceContent = new ServiceContent
            {
                EventManager = new ManagedObjectReference {Type = "EventManager", Value = "EventManager"}
            };
        }

        /// <summary>
        /// Throws on a user name or password other than the server's.
        /// </summary>
        public void Login(string userName, string password)
        {
            if (userName != _userName || password != _password)
                throw new UnauthorizedAccessException("Cannot complete login due to an incorrect user name or password.");
            _loggedIn = true;
        }

        /// <summary>
        /// Ends the session that Login opened.
        /// </summary>
        public void Logout()
        {
            _loggedIn = false;
        }

        private static Event ReadEvent(JsonElement element)
        {
            var typeName = element.GetProperty("Type").GetString();
            var type = typeof(Event).Assembly.GetType($"VMware.Vim.{typeName}");
            if (type == null || !typeof(Event).IsAssignableFrom(type))
                throw new InvalidDataException($"Unknown event type '{typeName}'.");

            return (Event) element.Deserialize(type, JsonOptions);
        }
    }

    /// <summary>
    /// References to the server's managers.
    /// </summary>
    public class ServiceContent
    {
        public ManagedObjectReference EventManager { get; set; }
    }
}
