// Does the plugin host's part for one run of the task, and no more: the host itself (which loads task
// plugins and runs them on a schedule) can't be had here.
// Usage: Example TASK.json --BaseUri=http://localhost:PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Ixtalor.Plugins.Abstractions;
using Ixtalor.Plugins.VMwareEventsDataFlow;

var taskFile = args[0];
var configuration = new ConfigurationBuilder().AddCommandLine(args[1..]).Build();

// The host provides logging and the HTTP client factory.
var services = new ServiceCollection();
services.AddLogging(logging => logging.AddConsole());
services.AddHttpClient();

var bootstrap = new PluginTaskBootstrap();
bootstrap.RegisterServiceProvider(services, configuration);
Console.WriteLine($"Task: {bootstrap.PluginTask.Name} ({bootstrap.PluginTask.Command})");

using var provider = services.BuildServiceProvider();
using var scope = provider.CreateScope();
var strategy = (IPluginTaskStrategy) scope.ServiceProvider.GetRequiredService(bootstrap.PluginTask.StrategyType);

var variables = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(taskFile));
var result = await strategy.Run(variables, new[] {"Password"}, CancellationToken.None);

// The returned values become the next run's variables.
foreach (var pair in result)
{
    variables[pair.Key] = pair.Value;
    Console.WriteLine($"{pair.Key}: {pair.Value}");
}

File.WriteAllText(taskFile, JsonConvert.SerializeObject(variables, Formatting.Indented));
