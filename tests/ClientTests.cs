/*
 * Checks where the PubSub V3 clients' one-way calls land, using the file-backed queues of
 * NetMsmqBinding. Each test gets its own empty queue root through MSMQ_ROOT, creates the queue
 * folders a host would, calls a client, and reads the queue files back in send order as action and
 * To address. The tests also cover the dead-letter fallback, a missing queue, a Product change
 * through ServiceConfiguration.Reload, and PubSubService dispatching a publish to matching
 * subscribers. Parallel runs are off because the tests share the environment variable, the
 * configuration file and Console output.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Framework.Configuration;
using Framework.PubSub.V3.Interfaces;
using Framework.PubSub.V3.ReceivePublished;
using Framework.ServiceLocator.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ClientTests : IDisposable
{
    /// <summary>
    /// The address the default client is expected to use while the configured Product is Test,
    /// which SetProduct restores.
    /// </summary>
    const string ServiceHost = "net.msmq://localhost/private/Test.PubSub.V3.ServiceHost/Service.svc";
    static readonly Uri Callback = new Uri("http://localhost/callback");
    /// <summary>
    /// A fresh temp root per test; xUnit builds a new instance for each test, so no queue files
    /// carry over between tests.
    /// </summary>
    readonly string root = Directory.CreateTempSubdirectory("msmq").FullName;

    public ClientTests()
    {
        // QueueFolder reads MSMQ_ROOT on every call, so setting it here redirects both the
        // clients' sends and the tests' reads.
        Environment.SetEnvironmentVariable("MSMQ_ROOT", root);
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    static void CreateQueue(string address)
    {
        Directory.CreateDirectory(NetMsmqBinding.QueueFolder(new Uri(address)));
    }

    // the queue's messages in order, each as "contract/operation to-address"
    static string[] ReadQueue(string address)
    {
        var encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().Encoder;
        // File names start with the 19-digit UTC tick count, so sorting by name gives send order.
        return Directory.GetFiles(NetMsmqBinding.QueueFolder(new Uri(address))).OrderBy(x => x).Select(file =>
        {
            using (var stream = File.OpenRead(file))
            {
                var message = encoder.ReadMessage(stream, int.MaxValue);
                return message.Headers.Action.Replace("http://tempuri.org/", "") + " " + message.Headers.To;
            }
        }).ToArray();
    }

    [Fact]
    public void Publish_reaches_the_service_host_queue()
    {
        CreateQueue(ServiceHost);
        new PubSubServiceClient().Publish(SourceSystem.PCM, "Tests", "Created", Guid.NewGuid(), new Dictionary<string, string> { { "id", "1" } });
        Assert.Equal(new[] { "IPublish/Publish " + ServiceHost }, ReadQueue(ServiceHost));
    }

    [Fact]
    public void Subscribe_and_unsubscribe_reach_the_service_host_queue_in_order()
    {
        CreateQueue(ServiceHost);
        var client = new PubSubServiceClient();
        client.Subscribe(SourceSystem.PCM, "Created", Guid.Empty, Callback);
        client.Unsubscribe(SourceSystem.PCM, "Created", Guid.Empty, Callback);
        Assert.Equal(new[] { "ISubscribe/Subscribe " + ServiceHost, "ISubscribe/Unsubscribe " + ServiceHost }, ReadQueue(ServiceHost));
    }

    [Fact]
    public void Repeater_client_reaches_the_repeater_host_queue()
    {
        const string repeater = "net.msmq://localhost/private/Test.PubSub.V3.RepeaterServiceHost/Service.svc";
        CreateQueue(repeater);
        new RepeaterPubSubServiceClient().Subscribe(SourceSystem.PCM, "Created", Guid.Empty, Callback);
        Assert.Equal(new[] { "ISubscribe/Subscribe " + repeater }, ReadQueue(repeater));
    }

    [Fact]
    public void Version_client_reaches_the_queue_of_its_address()
    {
        const string address = "net.msmq://localhost/private/Version/Service.svc";
        CreateQueue(address);
        new PubSubVersionClient(address).PublishInternal(new Dictionary<string, string> { { "id", "1" } });
        // Built from a registration rather than an address, this client is expected to reach the
        // same queue as the first one.
        new PubSubVersionClient(new ServiceInformation { Machine = "localhost", Endpoint = "private/Version/Service.svc" })
            .UnsubscribeInternal(SourceSystem.PCM, "Created", Guid.Empty, Callback);
        Assert.Equal(new[] { "IPublishInternalOnly/PublishInternal " + address, "ISubscribeInternalOnly/UnsubscribeInternal " + address },
            ReadQueue(address));
    }

    [Fact]
    public void Message_for_a_queue_no_host_created_lands_in_the_dead_letter_queue()
    {
        // No queue folder exists, so the send is expected to go to the PubSubDeadLetters queue
        // while the message keeps its original To address.
        new PubSubServiceClient().Publish(SourceSystem.PCM, "Tests", "Created", Guid.NewGuid(), new Dictionary<string, string>());
        Assert.Equal(new[] { "IPublish/Publish " + ServiceHost }, ReadQueue("net.msmq://localhost/private/PubSubDeadLetters"));
    }

    [Fact]
    public void Version_client_fails_for_a_queue_that_does_not_exist()
    {
        // No dead-letter fallback is expected here, so the missing folder must make the send
        // throw.
        Assert.Throws<EndpointNotFoundException>(() => new PubSubVersionClient("net.msmq://localhost/private/Missing")
            .SubscribeInternal(SourceSystem.PCM, "Created", Guid.Empty, Callback));
    }

    [Fact]
    public void After_a_reload_with_another_product_the_client_reaches_its_queue()
    {
        const string other = "net.msmq://localhost/private/Other.PubSub.V3.ServiceHost/Service.svc";
        CreateQueue(other);
        // The client is created before the Product changes, so the test checks that it picks up
        // the reloaded value at call time.
        var client = new PubSubServiceClient();
        SetProduct("Other");
        try
        {
            client.Subscribe(SourceSystem.PCM, "Created", Guid.Empty, Callback);
        }
        finally
        {
            // Restored in finally, because the saved configuration file outlives this test and the
            // other tests expect Product Test.
            SetProduct("Test");
        }
        Assert.Equal(new[] { "ISubscribe/Subscribe " + other }, ReadQueue(other));
    }

    [Fact]
    public void Host_delivers_a_published_event_to_the_matching_subscribers_only()
    {
        CreateQueue(ServiceHost);
        var client = new PubSubServiceClient();
        var guid = Guid.NewGuid();
        client.Subscribe(SourceSystem.PCM, "Created", guid, new Uri("http://localhost/matching"));
        client.Subscribe(SourceSystem.PCM, "Created", Guid.NewGuid(), new Uri("http://localhost/other"));
        client.Subscribe(SourceSystem.PCM, "Created", Guid.Empty, Callback);
        // Removes the Guid.Empty subscription, which would otherwise match every guid.
        client.Unsubscribe(SourceSystem.PCM, "Created", Guid.Empty, Callback);
        client.Publish(SourceSystem.PCM, "Tests", "Created", guid, new Dictionary<string, string> { { "id", "1" }, { "name", "a" } });
        var output = new StringWriter();
        Console.SetOut(output);
        new PubSubService().Receive(new Uri(ServiceHost));
        // Only the subscription with the published guid matches: the other guid fails the filter,
        // and the Guid.Empty one was removed before the publish.
        Assert.EndsWith(string.Format("Publish PCM Tests Created {0} id=1 name=a\n  to http://localhost/matching\n", guid), output.ToString());
        // Receive deletes each message once handled, leaving the queue empty.
        Assert.Empty(ReadQueue(ServiceHost));
    }

    static void SetProduct(string product)
    {
        // Edits and saves the test host's own configuration file; Reload then refreshes
        // appSettings, so RegisteredSettings.Product reads the new value.
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        configuration.AppSettings.Settings["Product"].Value = product;
        configuration.Save();
        ServiceConfiguration.Reload();
    }
}
