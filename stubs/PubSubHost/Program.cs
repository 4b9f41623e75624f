// Stand-in for the PubSub V3 service hosts (Framework.PubSub.V3.ServiceHost and RepeaterServiceHost, Windows services).
// Serves queues of the MSMQ stand-in: creates each queue's folder, then takes its messages in order, dispatches each
// by its action to PubSubService and deletes it, until stopped. PubSubService keeps the subscriptions in memory and
// prints what it would deliver: the callback contract is not part of this library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Framework.Configuration;
using Framework.PubSub.V3.Interfaces;
using Framework.PubSub.V3.ReceivePublished;

var queues = (args.Length > 0 ? args : new[] { "ServiceHost", "RepeaterServiceHost" }.Select(host =>
    string.Format("net.msmq://localhost/private/{0}.PubSub.V3.{1}/Service.svc", RegisteredSettings.Product, host)))
    .Select(address => new Uri(address)).ToArray();
var service = new PubSubService();
foreach (var queue in queues)
{
    Directory.CreateDirectory(NetMsmqBinding.QueueFolder(queue));
    Console.WriteLine("Serving " + queue);
}
while (true)
{
    foreach (var queue in queues)
    {
        service.Receive(queue);
    }
    Thread.Sleep(200);
}

public class PubSubService : IPublish, ISubscribe, IPublishInternalOnly, ISubscribeInternalOnly
{
    const string Namespace = "http://tempuri.org/";
    static readonly MessageEncoder Encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().Encoder;
    readonly HashSet<(SourceSystem System, string EventName, Guid FilterGuid, Uri CallbackAddress)> subscribers =
        new HashSet<(SourceSystem, string, Guid, Uri)>();

    // handles the queue's messages in order, deleting each once handled
    public void Receive(Uri queue)
    {
        foreach (var file in Directory.GetFiles(NetMsmqBinding.QueueFolder(queue), "*.msg").OrderBy(x => x))
        {
            using (var stream = File.OpenRead(file))
            {
                Dispatch(Encoder.ReadMessage(stream, int.MaxValue));
            }
            File.Delete(file);
        }
    }

    // calls the operation that the action names, with the arguments as WCF wrote them
    void Dispatch(Message message)
    {
        var operation = GetType().GetInterfaces().SelectMany(x => x.GetMethods())
            .Single(x => message.Headers.Action == Namespace + x.DeclaringType.Name + "/" + x.Name);
        var reader = message.GetReaderAtBodyContents();
        reader.ReadStartElement(operation.Name, Namespace);
        operation.Invoke(this, operation.GetParameters()
            .Select(x => new DataContractSerializer(x.ParameterType, x.Name, Namespace).ReadObject(reader)).ToArray());
    }

    public void Publish(SourceSystem system, string originatingService, string eventName, Guid guid, IEnumerable<KeyValuePair<string, string>> eventData)
    {
        Console.WriteLine("Publish {0} {1} {2} {3} {4}", system, originatingService, eventName, guid, Pairs(eventData));
        foreach (var subscriber in subscribers.Where(x => x.System == system && x.EventName == eventName
            && (x.FilterGuid == Guid.Empty || x.FilterGuid == guid)))
        {
            Console.WriteLine("  to " + subscriber.CallbackAddress);
        }
    }

    public void PublishInternal(IEnumerable<KeyValuePair<string, string>> publishData)
    {
        Console.WriteLine("PublishInternal " + Pairs(publishData));
    }

    public void Subscribe(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
    {
        subscribers.Add((system, eventName, filterGuid, callbackAddress));
        Console.WriteLine("Subscribe {0} {1} {2} {3}", system, eventName, filterGuid, callbackAddress);
    }

    public void Unsubscribe(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
    {
        subscribers.Remove((system, eventName, filterGuid, callbackAddress));
        Console.WriteLine("Unsubscribe {0} {1} {2} {3}", system, eventName, filterGuid, callbackAddress);
    }

    public void SubscribeInternal(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
    {
        Subscribe(system, eventName, filterGuid, callbackAddress);
    }

    public void UnsubscribeInternal(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
    {
        Unsubscribe(system, eventName, filterGuid, callbackAddress);
    }

    static string Pairs(IEnumerable<KeyValuePair<string, string>> pairs)
    {
        return string.Join(" ", pairs.Select(x => x.Key + "=" + x.Value));
    }
}
