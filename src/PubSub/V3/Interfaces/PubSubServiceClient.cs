/*
 * Forwards publish, subscribe and unsubscribe calls to the PubSub service host through queued WCF
 * endpoints. The constructor registers the endpoint descriptions first, so calls made through an
 * instance can find the service by the keys that RegisterPubSubService builds. Each method only
 * wraps its arguments in a lambda and hands it to the contract locator.
 */
using System.Collections.Generic;
using System;
using Framework.ServiceLocator;
using Framework.PubSub.V3.ReceivePublished;

namespace Framework.PubSub.V3.Interfaces
{
    //clients need the Framework.PubSub.V3.ServiceHost running
    public class PubSubServiceClient : IPublish, ISubscribe
    {
        /// <summary>
        /// Created on the first read of Default and reused after that.
        /// </summary>
        static PubSubServiceClient DefaultInstance;
        public static PubSubServiceClient Default
        {
            get
            {
                return DefaultInstance ?? (DefaultInstance = new PubSubServiceClient());
            }
        }

        /// <summary>
        /// Every construction registers again, which re-adds both services and attaches another
        /// configuration reload handler.
        /// </summary>
        public PubSubServiceClient()
        {
            RegisterPubSubService.Register();
        }

        public void Publish(SourceSystem system, string originatingService, string eventName, Guid guid, IEnumerable<KeyValuePair<string, string>> eventData)
        {
            // PublishKey selects the IPublish endpoint, and the subscribe methods below pass
            // SubscribeKey in the same way.
            ContractLocator.RunContract<IPublish>(
                x => x.Publish(system, originatingService, eventName, guid, eventData),
                RegisterPubSubService.PublishKey);
        }

        public void Subscribe(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
        {
            ContractLocator.RunContract<ISubscribe>(
                x => x.Subscribe(system, eventName, filterGuid, callbackAddress),
                RegisterPubSubService.SubscribeKey);
        }

        public void Unsubscribe(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
        {
            ContractLocator.RunContract<ISubscribe>(
                x => x.Unsubscribe(system, eventName, filterGuid, callbackAddress),
                RegisterPubSubService.SubscribeKey);
        }
    }
}
