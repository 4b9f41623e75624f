/*
 * One-way WCF contract mirroring subscribe and unsubscribe for internal forwarding; because the
 * operations are one-way, callers get no reply back.
 */
using System;
using System.ServiceModel;
using Framework.PubSub.V3.ReceivePublished;

namespace Framework.PubSub.V3.Interfaces
{
    [ServiceContract]
    public interface ISubscribeInternalOnly
    {
        [OperationContract(IsOneWay = true)]
        void SubscribeInternal(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress);


        [OperationContract(IsOneWay = true)]
        void UnsubscribeInternal(SourceSystem system, string eventName, Guid filterGuid, Uri callbackAddress);
    }
}
