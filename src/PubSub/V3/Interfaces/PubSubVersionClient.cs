/*
 * Sends internal publish, subscribe and unsubscribe calls to one explicitly described service
 * instead of a registered one. The target comes either from a ServiceInformation passed in or from
 * an address parsed into a private MSMQ description. Each call hands the locator that
 * description's key together with a factory that opens a channel from the same description.
 */
using System.Collections.Generic;
using System;
using Framework.PubSub.V3.ReceivePublished;
using Framework.ServiceLocator;
using Framework.ServiceLocator.Factories;
using Framework.ServiceLocator.Models;

namespace Framework.PubSub.V3.Interfaces
{
    public class PubSubVersionClient : IPublishInternalOnly, ISubscribeInternalOnly
    {
        ServiceInformation ServiceInformation { get; set; }

        public PubSubVersionClient(ServiceInformation information)
        {
            ServiceInformation = information;
        }

        public PubSubVersionClient(string address)
        {
            var uri = new Uri(address);
            ServiceInformation = new ServiceInformation
            {
                BindingType = BindingType.NetMsmqBindingPrivate,
                Contract = "PubSubVersion",
                Endpoint = uri.PathAndQuery,
                Key = "PubSubVersion",
                Machine = uri.Host,
                Port = uri.Port
            };
        }

        public void PublishInternal(IEnumerable<KeyValuePair<string, string>> publishData)
        {
            // The third argument builds the channel from this instance's ServiceInformation. The
            // subscribe and unsubscribe methods do the same with their own contract type.
            ContractLocator.RunContract<IPublishInternalOnly>(
                x => x.PublishInternal(publishData),
               ServiceInformation.Key,
               x => DynamicClientFactory.GetChannel<IPublishInternalOnly>(ServiceInformation));
        }

        public void SubscribeInternal(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
        {
            ContractLocator.RunContract<ISubscribeInternalOnly>(
                x => x.SubscribeInternal(system, eventName, filterGuid, callbackAddress),
               ServiceInformation.Key,
               x => DynamicClientFactory.GetChannel<ISubscribeInternalOnly>(ServiceInformation));
        }

        public void UnsubscribeInternal(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
        {
            ContractLocator.RunContract<ISubscribeInternalOnly>(
                x => x.UnsubscribeInternal(system, eventName, filterGuid, callbackAddress),
               ServiceInformation.Key,
               x => DynamicClientFactory.GetChannel<ISubscribeInternalOnly>(ServiceInformation));
        }
    }
}
