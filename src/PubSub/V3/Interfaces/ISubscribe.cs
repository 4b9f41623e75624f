/*
 * One-way WCF contract for adding or removing a subscription, identified by source system, event
 * name and filter Guid, with the callback address to notify.
 */
using System;
using System.ServiceModel;
using Framework.PubSub.V3.ReceivePublished;

namespace Framework.PubSub.V3.Interfaces
{
    [ServiceContract]
    public interface ISubscribe
    {
        [OperationContract(IsOneWay = true)]
        void Subscribe(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress); 

        [OperationContract(IsOneWay = true)]
        void Unsubscribe(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress);
    }
}
