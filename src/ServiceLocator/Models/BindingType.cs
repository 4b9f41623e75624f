/*
 * Binding kinds for registrations; ToBinding returns a new NetMsmqBinding whatever the value, and
 * there is only one value.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Framework.ServiceLocator.Models
{
    public enum BindingType
    {
        NetMsmqBindingPrivate
    }

    public static class BindingTypeExtensions
    {
        public static Binding ToBinding(this BindingType bindingType)
        {
            return new NetMsmqBinding();
        }
    }
}
