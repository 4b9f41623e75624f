/*
 * Forwards publish, subscribe and unsubscribe calls to the repeater service host through queued
 * WCF endpoints. The constructor runs RegisterRepeaterPubSubService.Register, so the repeater
 * endpoint descriptions are added before any call is made. Each method wraps its arguments in a
 * lambda and passes it to the contract locator.
 */
using System.Collections.Generic;
using System;
using Framework.ServiceLocator;
using Framework.PubSub.V3.ReceivePublished;

namespace Framework.PubSub.V3.Interfaces
{
    //clients need the Framework.PubSub.V3.RepeaterServiceHost running
    public class RepeaterPubSubServiceClient : IPublish, ISubscribe
    {
        /// <summary>
        /// Created on the first read of Default and reused after that.
        /// </summary>
        static RepeaterPubSubServiceClient DefaultInstance;
        public static RepeaterPubSubServiceClient Default
        {
            get
            {
                return DefaultInstance ?? (DefaultInstance = new RepeaterPubSubServiceClient());
            }
        }

        /// <summary>
        /// Every construction registers again and attaches another configuration reload handler.
        /// </summary>
        public RepeaterPubSubServiceClient()
        {
            RegisterRepeaterPubSubService.Register();
        }

        public void Publish(SourceSystem system, string originatingService, string eventName, Guid guid, IEnumerable<KeyValuePair<string, string>> eventData)
        {
            // Unlike PubSubServiceClient, these calls pass no key, only the contract type and the
            // operation.
            ContractLocator.RunContract<IPublish>(
                x => x.Publish(system, originatingService, eventName, guid, eventData));
        }

        public void Subscribe(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
        {
            ContractLocator.RunContract<ISubscribe>(
                x => x.Subscribe(system, eventName, filterGuid, callbackAddress));
        }

        public void Unsubscribe(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress)
        {
            ContractLocator.RunContract<ISubscribe>(
                x => x.Unsubscribe(system, eventName, filterGuid, callbackAddress));
        }
    }
}
