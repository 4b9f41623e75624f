using System.ServiceModel;
using Framework.ServiceLocator.Models;

namespace Framework.ServiceLocator.Factories
{
    public static class DynamicClientFactory
    {
        public static T GetChannel<T>(ServiceInformation information)
        {
            var binding = information.Binding ?? information.BindingType.ToBinding();
            var address = string.Format("{0}://{1}{2}/{3}", binding.Scheme, information.Machine,
                information.Port > 0 ? ":" + information.Port : "", information.Endpoint.TrimStart('/'));
            return new ChannelFactory<T>(binding, new EndpointAddress(address)).CreateChannel();
        }
    }
}
