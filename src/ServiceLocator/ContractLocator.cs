/*
 * Runs a caller's action on a WCF channel made by a factory, then closes the channel. The
 * registration is found in FrameworkConfigClientFactory by the contract's full type name or by
 * key, and DynamicClientFactory builds the channel from it; a caller may instead pass its own
 * factory. The factory's result must also be an ICommunicationObject. If the action or Close
 * throws, the channel is aborted and the exception rethrown.
 */
using System;
using System.ServiceModel;
using Framework.ServiceLocator.Factories;
using Framework.ServiceLocator.Models;

namespace Framework.ServiceLocator
{
    public static class ContractLocator
    {
        public static void RunContract<T>(Action<T> action)
        {
            RunContract(action, FrameworkConfigClientFactory.Find(x => x.Contract == typeof(T).FullName));
        }

        public static void RunContract<T>(Action<T> action, string key)
        {
            RunContract(action, FrameworkConfigClientFactory.Find(x => x.Key == key));
        }

        public static void RunContract<T>(Action<T> action, string key, Func<string, T> factory)
        {
            var channel = (ICommunicationObject)factory(key);
            try
            {
                action((T)channel);
                channel.Close();
            }
            catch
            {
                channel.Abort();
                throw;
            }
        }

        static void RunContract<T>(Action<T> action, ServiceInformation information)
        {
            RunContract(action, information.Key, x => DynamicClientFactory.GetChannel<T>(information));
        }
    }
}
