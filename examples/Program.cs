// Publishes an event, or subscribes or unsubscribes a callback address, through the PubSub V3 clients:
// dotnet run --project examples -- [--repeater | --to <net.msmq address>] publish <event> [key=value …]
//                                                                         | subscribe|unsubscribe <event> <callback-uri> [filterGuid]
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.PubSub.V3.Interfaces;
using Framework.PubSub.V3.ReceivePublished;

var arguments = args.ToList();
// Remove reports whether the flag was present and drops it, so the command keeps its position.
var repeater = arguments.Remove("--repeater");
var to = arguments.IndexOf("--to");
// With --to, a version client for the next argument replaces both default clients; removing the
// pair leaves the command at arguments[0].
var version = to >= 0 ? new PubSubVersionClient(arguments[to + 1]) : null;
if (to >= 0)
{
    arguments.RemoveRange(to, 2);
}
// With a version client, client and subscriber stay null, and the when-guarded cases handle the
// known commands.
var client = version != null ? null : repeater ? (IPublish)RepeaterPubSubServiceClient.Default : PubSubServiceClient.Default;
var subscriber = (ISubscribe)client;
var eventName = arguments[1];
var guid = Guid.NewGuid();
// Lazy: each pair splits at its first '=', so a=b=c gives key a and value b=c; a pair without '='
// fails at ToList, inside the try.
var data = arguments.Skip(2).Select(x => x.Split('=', 2)).Select(x => new KeyValuePair<string, string>(x[0], x[1]));
Uri Callback() => new Uri(arguments[2]);
// Local functions, so only the subscribe commands parse the callback and filter; no filter means
// Guid.Empty.
Guid FilterGuid() => arguments.Count > 3 ? Guid.Parse(arguments[3]) : Guid.Empty;
try
{
    switch (arguments[0])
    {
        case "publish" when version != null: version.PublishInternal(data.ToList()); break;
        case "publish": client.Publish(SourceSystem.PCM, "Example", eventName, guid, data.ToList()); break;
        case "subscribe" when version != null: version.SubscribeInternal(SourceSystem.PCM, eventName, FilterGuid(), Callback()); break;
        case "subscribe": subscriber.Subscribe(SourceSystem.PCM, eventName, FilterGuid(), Callback()); break;
        case "unsubscribe" when version != null: version.UnsubscribeInternal(SourceSystem.PCM, eventName, FilterGuid(), Callback()); break;
        case "unsubscribe": subscriber.Unsubscribe(SourceSystem.PCM, eventName, FilterGuid(), Callback()); break;
        default: throw new ArgumentException("unknown command " + arguments[0]);
    }
    // The guid is shown only for a default-client publish, the one call that sends it.
    Console.WriteLine("Sent {0}{1}", string.Join(" ", arguments), arguments[0] == "publish" && version == null ? " as event " + guid : "");
    return 0;
}
catch (Exception e)
{
    Console.WriteLine("Failed: " + e.Message);
    return 1;
}
