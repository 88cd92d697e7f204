/*
 * Posts a batch of VMware events as one JSON array to the stream data endpoint, addressed by
 * stream key and tagged with the userspace header. BaseUri comes from Settings and the body from
 * EventsHelper.GetJsonEvents. A non-success status or the 30-second timeout reaches the caller as
 * an exception.
 */
using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Ixtalor.Plugins.VMwareEventsDataFlow.Models;
using Ixtalor.Plugins.VMwareEventsDataFlow.Services.Implementation;
using Constants = Ixtalor.Plugins.VMwareEventsDataFlow.Configuration.Constants;

namespace Ixtalor.Plugins.VMwareEventsDataFlow.HttpServices.Implementation
{
    public class StreamDataCollectorApiHttpService : IStreamDataCollectorApiHttpService
    {
        private const string StreamDataApiUri = "api/public/cl/v1/stream-data";

        private readonly string _baseUri;

        private readonly IHttpClientFactory _httpClientFactory;

        private readonly TimeSpan _defaultTimeout = TimeSpan.FromSeconds(30);
        
        public StreamDataCollectorApiHttpService(
            IOptions<Settings> settings,
            IHttpClientFactory httpClientFactory)
        {
            _baseUri = settings.Value.BaseUri;
            _httpClientFactory = httpClientFactory;
        }

        /// <inheritdoc />
        public async Task PushEvents(string streamKey, IList events, long userspaceId)
        {
            // An empty list sends nothing, but a list holding only event types that are not
            // serialized still posts an empty array.
            if (events.Count == 0)
                return;

            var uri = new Uri(new Uri(_baseUri), $"{StreamDataApiUri}?streamKey={streamKey}");

            var content = EventsHelper.GetJsonEvents(events);

            using var client = _httpClientFactory.CreateClient();
            client.DefaultRequestHeaders.TryAddWithoutValidation(Constants.UserspaceHeader, userspaceId.ToString());
            
            using var timeoutSource = new CancellationTokenSource(_defaultTimeout);
            using var response = await client.PostAsync(uri, content, timeoutSource.Token);
            response.EnsureSuccessStatusCode();
        }
    }
}
