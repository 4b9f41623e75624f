/*
 * One-way WCF contract for publishing an event with its source system, originating service, event
 * name, Guid and key/value data.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Framework.PubSub.V3.ReceivePublished;

namespace Framework.PubSub.V3.Interfaces
{
    [ServiceContract]
    public interface IPublish
    {
        [OperationContract(IsOneWay = true)]
        void Publish(SourceSystem system, string originatingService, string eventName, Guid guid, IEnumerable<KeyValuePair<string, string>> eventData);
    }
}
