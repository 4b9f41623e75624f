/*
 * One-way WCF contract that forwards a whole publication as a single sequence of key/value pairs.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Framework.PubSub.V3.Interfaces
{
    [ServiceContract]
    public interface IPublishInternalOnly
    {
        [OperationContract(IsOneWay = true)]
        void PublishInternal(IEnumerable<KeyValuePair<string, string>> publishData);
    }
}
