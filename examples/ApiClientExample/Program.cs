using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Taldarix.SonoLab.APIClient;
using Taldarix.SonoLab.APIClient.Interfaces;

// The API client library's example: connects to a SonoLab's remote API, lists its methods, loads one
// (named on the command line, else the first), runs it, waits until it is done and prints the device status.
if (args.Length < 2 || !ushort.TryParse(args[1], out ushort port))
{
    Console.WriteLine("Usage: ApiClientExample <host> <port> [method]");
    return 2;
}

Commands.IPAddress = args[0];
Commands.Port = port;

if (!Succeeded("Connect", Commands.Connect()))
    return 1;

Reply methods = Commands.GetMethodsList();
if (!Succeeded("GetMethodsList", methods))
    return 1;
Console.WriteLine("Methods:");
foreach (string name in methods.Args)
    Console.WriteLine("  " + name);

string method = args.Length > 2 ? args[2] : methods.Args.FirstOrDefault();
if (method == null)
{
    Console.WriteLine("The SonoLab has no methods");
    return 1;
}

if (!Succeeded($"LoadMethod {method}", Commands.LoadMethod(method)) || !Succeeded("RunMethod", Commands.RunMethod()))
    return 1;

Reply done = Commands.WaitUntilMethodIsDone(() => Console.Write("."));
Console.WriteLine();
Console.WriteLine(JsonConvert.SerializeObject(done.DeviceStatus, Formatting.Indented, new StringEnumConverter()));
Commands.Disconnect();
return 0;

static bool Succeeded(string what, Reply reply)
{
    if (reply == null)
        Console.WriteLine($"{what}: no reply from {Commands.IPAddress}:{Commands.Port}");
    else
        Console.WriteLine($"{what}: {reply.StatusCode} {reply.Message}");
    return reply != null && reply.RequestResult;
}
