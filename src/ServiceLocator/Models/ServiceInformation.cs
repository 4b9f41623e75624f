/*
 * One service registration: where the service runs, and the key and contract it is found by;
 * Binding, when set, overrides BindingType.
 */
using System.ServiceModel.Channels;

namespace Framework.ServiceLocator.Models
{
    public class ServiceInformation
    {
        public BindingType BindingType { get; set; }

        public Binding Binding { get; set; }

        public string Contract { get; set; }

        public string Endpoint { get; set; }

        public string Key { get; set; }

        public string Machine { get; set; }

        public int Port { get; set; }
    }
}
