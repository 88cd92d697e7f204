using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ixtalor.Plugins.Abstractions;
using Ixtalor.Plugins.Abstractions.Exceptions;
using Xunit;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.Tests
{
    /// <summary>
    /// Runs the task as the host does: through the bootstrap, against the vCenter stand-in's inventory
    /// files and a recording HTTP handler in place of the stream-data API.
    /// </summary>
    public class PluginTaskStrategyTests
    {
        /// <summary>
        /// Event offsets CreatedTime from this base by whole minutes, so expected cursor times are
        /// written as T0.AddMinutes(n).
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The folder is shared by all tests, and inventory files are named after the server, so
        /// each test uses its own server name.
        /// </summary>
        private static readonly string InventoryDir = Directory.CreateTempSubdirectory("vim-standin").FullName;

        private readonly RecordingHandler _api = new RecordingHandler();

        /// <summary>
        /// Setting this in the static constructor makes it apply process-wide before any Connect
        /// reads it.
        /// </summary>
        static PluginTaskStrategyTests()
        {
            Environment.SetEnvironmentVariable("VIM_STANDIN_DIR", InventoryDir);
        }

        [Fact]
        public async Task FirstRun_SetsCursorAtLatestEvent_AndSendsNothing()
        {
            // Keys 7, 9 and 8 are created at minutes 0, 5 and 9. The expected cursor is key 9 at
            // minute 5, not the last-created key 8, so the cursor follows the highest key.
            WriteInventory("first", Event("VmCreatedEvent", 7, 0), Event("VmRemovedEvent", 9, 5), Event("HostAddedEvent", 8, 9));
            // A server with no events leaves both cursor values null.
            WriteInventory("empty");

            var result = await CreateStrategy().Run(Variables("first"), new[] {"Password"}, CancellationToken.None);
            var empty = await CreateStrategy().Run(Variables("empty"), new[] {"Password"}, CancellationToken.None);

            Assert.Equal(9L, result["LastEventId"]);
            Assert.Equal(T0.AddMinutes(5), result["LastEventDateTime"]);
            Assert.Null(empty["LastEventId"]);
            Assert.Null(empty["LastEventDateTime"]);
            // A first run only places the cursor and sends no batch.
            Assert.Empty(_api.Requests);
        }

        [Fact]
        public async Task LaterRun_PostsNewEventsAfterCursor_AndAdvancesIt()
        {
            // The cursor is at key 10, minute 0. Event 10 is excluded even though BeginTime is
            // inclusive. Only keys 11 to 14 are posted, and HostAddedEvent 15 is not, yet the
            // cursor still moves to 15.
            WriteInventory("later",
                Event("VmCreatedEvent", 10, 0),
                Event("VmMigratedEvent", 11, 1),
                Event("DrsVmMigratedEvent", 12, 2),
                Event("VmCreatedEvent", 13, 3),
                Event("VmRemovedEvent", 14, 4),
                Event("HostAddedEvent", 15, 5));
            var variables = Variables("later");
            // String values are given here, as the task JSON would give them, and the run has to
            // convert them.
            variables["LastEventId"] = "10";
            variables["LastEventDateTime"] = "2026-12-01T10:00:00Z";

            var result = await CreateStrategy().Run(variables, new[] {"Password"}, CancellationToken.None);

            var (request, body) = Assert.Single(_api.Requests);
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("http://stream.test/api/public/cl/v1/stream-data?streamKey=key-1", request.RequestUri.ToString());
            Assert.Equal("42", request.Headers.GetValues("X-Ixlevio-Userspace-Id").Single());
            var events = JArray.Parse(body);
            Assert.Equal(new[] {11, 12, 13, 14}, events.Select(e => (int) e["Key"]));
            Assert.Equal(
                new[] {"vim.event.VmMigratedEvent", "vim.event.DrsVmMigratedEvent", "vim.event.VmCreatedEvent", "vim.event.VmRemovedEvent"},
                events.Select(e => (string) e["EventType"]));
            // For a migration, SourceHost comes from the event's SourceHost and TargetHost from
            // its Host, while the datacenter comes from SourceDatacenter.
            Assert.Equal("esx-1", (string) events[0]["Vm"]["SourceHost"]["Name"]);
            Assert.Equal("esx-2", (string) events[0]["Vm"]["TargetHost"]["Name"]);
            Assert.Equal("dc-src", (string) events[0]["Vm"]["SourceHost"]["Cluster"]["Datacenter"]["Name"]);
            // Events[2] is a VmCreatedEvent, which has no source fields, so its expected
            // SourceHost is taken from the event's Host.
            Assert.Equal("esx-2", (string) events[2]["Vm"]["SourceHost"]["Name"]);
            Assert.Equal(15L, result["LastEventId"]);
            Assert.Equal(T0.AddMinutes(5), result["LastEventDateTime"]);
            // The run must dispose the API response it received.
            Assert.True(Assert.Single(_api.Responses).Disposed);

            // The host hands the returned cursor back; with nothing new, nothing is sent.
            foreach (var pair in result)
                variables[pair.Key] = pair.Value;
            // With the cursor already at 15 and no newer events, a second run sends nothing and
            // returns the same cursor.
            var again = await CreateStrategy().Run(variables, new[] {"Password"}, CancellationToken.None);

            Assert.Single(_api.Requests);
            Assert.Equal(result, again);
        }

        [Theory]
        [InlineData("ApiUri")]
        [InlineData("Login")]
        [InlineData("Password")]
        [InlineData("StreamKey")]
        public async Task Run_WithoutRequiredVariable_ThrowsNotConfigured(string name)
        {
            var variables = Variables("first");
            // A value of a single space counts as missing, so blank values are rejected and not
            // only absent ones.
            variables[name] = " ";

            await Assert.ThrowsAsync<PluginNotConfiguredException>(
                () => CreateStrategy().Run(variables, new[] {"Password"}, CancellationToken.None));
        }

        [Fact]
        public async Task Run_WhenApiRefusesBatch_Throws()
        {
            WriteInventory("refused", Event("VmCreatedEvent", 1, 0), Event("VmRemovedEvent", 2, 1));
            // The handler answers 500, and the run is expected to throw HttpRequestException after
            // exactly one request, with no retry.
            _api.Status = HttpStatusCode.InternalServerError;
            var variables = Variables("refused");
            // Typed values (an int and a DateTime) are passed here, unlike the strings used in the
            // other tests.
            variables["LastEventId"] = 1;
            variables["LastEventDateTime"] = T0;

            await Assert.ThrowsAsync<HttpRequestException>(
                () => CreateStrategy().Run(variables, new[] {"Password"}, CancellationToken.None));
            Assert.Single(_api.Requests);
        }

        private IPluginTaskStrategy CreateStrategy()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            // Registering this after the bootstrap-independent services makes every client the
            // strategy creates send through _api.
            services.AddSingleton<IHttpClientFactory>(new ClientFactory(_api));
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> {["BaseUri"] = "http://stream.test"})
                .Build();
            var bootstrap = new PluginTaskBootstrap();
            bootstrap.RegisterServiceProvider(services, configuration);

            var scope = services.BuildServiceProvider().CreateScope();
            return (IPluginTaskStrategy) scope.ServiceProvider.GetRequiredService(bootstrap.PluginTask.StrategyType);
        }

        private static Dictionary<string, object> Variables(string server) => new Dictionary<string, object>
        {
            ["StreamKey"] = "key-1",
            ["ApiUri"] = server,
            ["Login"] = "admin",
            ["Password"] = "secret",
            ["UserspaceId"] = "42",
            ["Timeout"] = "30000",
        };

        private static void WriteInventory(string server, params object[] events)
        {
            var inventory = new {UserName = "admin", Password = "secret", Events = events};
            File.WriteAllText(Path.Combine(InventoryDir, server + ".json"), JsonConvert.SerializeObject(inventory));
        }

        /// <summary>
        /// Every event carries all fields, including the migration-only SourceHost and
        /// SourceDatacenter. System.Text.Json ignores properties that the named type does not
        /// declare.
        /// </summary>
        private static object Event(string type, int key, int minute) => new
        {
            Type = type,
            Key = key,
            ChainId = key,
            CreatedTime = T0.AddMinutes(minute),
            UserName = "admin",
            FullFormattedMessage = $"{type} {key}",
            Vm = new {Name = $"vm-{key}", Vm = Reference("VirtualMachine", $"vm-{key}")},
            Host = new {Name = "esx-2", Host = Reference("HostSystem", "host-2")},
            SourceHost = new {Name = "esx-1", Host = Reference("HostSystem", "host-1")},
            ComputeResource = new {Name = "cluster", ComputeResource = Reference("ClusterComputeResource", "domain-c1")},
            Datacenter = new {Name = "dc", Datacenter = Reference("Datacenter", "datacenter-1")},
            SourceDatacenter = new {Name = "dc-src", Datacenter = Reference("Datacenter", "datacenter-2")},
        };

        private static object Reference(string type, string value) => new {Type = type, Value = value};

        private sealed class RecordingHandler : HttpMessageHandler
        {
            public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new();

            public List<TrackedResponse> Responses { get; } = new();

            public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The body text is captured together with the request so the assertions can parse
                // it after the run.
                Requests.Add((request, await request.Content.ReadAsStringAsync(cancellationToken)));
                // Each response is kept so a test can check that the run disposed it.
                Responses.Add(new TrackedResponse(Status));
                return Responses[^1];
            }
        }

        private sealed class TrackedResponse : HttpResponseMessage
        {
            public TrackedResponse(HttpStatusCode status) : base(status)
            {
            }

            public bool Disposed { get; private set; }

            protected override void Dispose(bool disposing)
            {
                Disposed = true;
                base.Dispose(disposing);
            }
        }

        private sealed class ClientFactory : IHttpClientFactory
        {
            private readonly HttpMessageHandler _handler;

            public ClientFactory(HttpMessageHandler handler) => _handler = handler;

            /// <summary>
            /// Passing false keeps the shared recording handler usable after a client is disposed,
            /// both for later clients and for the assertions.
            /// </summary>
            public HttpClient CreateClient(string name) => new HttpClient(_handler, false);
        }
    }
}
