// Stand-in for the stream-data API that the plugin posts to, which can't be had here. It accepts
// POST /api/public/cl/v1/stream-data?streamKey=K with a JSON array body and prints each batch.
// Usage: StreamDataApi http://localhost:PORT/
using System;
using System.IO;
using System.Net;
using System.Text.Json;

var prefix = args[0].TrimEnd('/') + "/";
using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Stream-data API stand-in listening on {prefix}");

while (true)
{
    var context = await listener.GetContextAsync();
    var request = context.Request;
    var status = 404;
    if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/api/public/cl/v1/stream-data")
    {
        using var reader = new StreamReader(request.InputStream, request.ContentEncoding);
        var body = await reader.ReadToEndAsync();
        var streamKey = request.QueryString["streamKey"];
        var count = CountEvents(body);
        status = string.IsNullOrEmpty(streamKey) || count == null ? 400 : 200;
        if (status == 200)
            Console.WriteLine($"Batch for stream {streamKey}, userspace {request.Headers["X-Ixlevio-Userspace-Id"]}: "
                              + $"{count} events\n{body}");
    }

    context.Response.StatusCode = status;
    context.Response.Close();
}

// The number of elements when the body is a JSON array, else null.
static int? CountEvents(string body)
{
    try
    {
        using var document = JsonDocument.Parse(body);
        return document.RootElement.ValueKind == JsonValueKind.Array ? document.RootElement.GetArrayLength() : null;
    }
    catch (JsonException)
    {
        return null;
    }
}
