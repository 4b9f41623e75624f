/*
 * Describes the PubSub service host's two queued endpoints, one for IPublish and one for
 * ISubscribe, and adds them to the client factory. Register adds them at once and again after
 * every configuration reload. Each addition builds fresh descriptions, so a changed product name
 * reaches both the keys and the queue paths. Both endpoints share one local private queue path and
 * a custom dead-letter queue.
 */
using System;
using System.ServiceModel;
using Framework.Configuration;
using Framework.ServiceLocator;
using Framework.ServiceLocator.Factories;
using Framework.ServiceLocator.Models;

namespace Framework.PubSub.V3.Interfaces
{
    public class RegisterPubSubService
    {
        public static void Register()
        {
            UpdateServices();
            ServiceConfiguration.ConfigurationReloaded += UpdateServices;
        }

        static void UpdateServices()
        {
            FrameworkConfigClientFactory.AddService(NetMsmqPubSubPublish);
            FrameworkConfigClientFactory.AddService(NetMsmqPubSubSubscribe);
        }

        /// <summary>
        /// With product X this gives XPubsubserviceV3ServicehostnetMsmqIPublish, and
        /// PubSubServiceClient passes the same key when it calls.
        /// </summary>
        internal static string PublishKey { get { return string.Format("{0}PubsubserviceV3ServicehostnetMsmqIPublish", RegisteredSettings.Product); } }

        internal static string SubscribeKey { get { return string.Format("{0}PubsubserviceV3ServicehostnetMsmqISubscribe", RegisteredSettings.Product); } }

        static ServiceInformation NetMsmqPubSubPublish
        {
            get
            {
                // For product X the endpoint is private/X.PubSub.V3.ServiceHost/Service.svc, the
                // same path that the subscribe description uses.
                var info = new ServiceInformation
                {
                    BindingType = BindingType.NetMsmqBindingPrivate,
                    Contract = typeof(IPublish).FullName,
                    Endpoint = string.Format("private/{0}.PubSub.V3.ServiceHost/Service.svc", RegisteredSettings.Product),
                    Key = PublishKey,
                    Machine = "localhost",
                    Port = 0
                };
                
                SetupDeadletterQueue(info); 

                return info;
            }
        }

        static ServiceInformation NetMsmqPubSubSubscribe
        {
            get
            {
                var info = new ServiceInformation
                {
                    BindingType = BindingType.NetMsmqBindingPrivate,
                    Contract = typeof(ISubscribe).FullName,
                    Endpoint = string.Format("private/{0}.PubSub.V3.ServiceHost/Service.svc", RegisteredSettings.Product),
                    Key = SubscribeKey,
                    Machine = "localhost",
                    Port = 0
                };

                SetupDeadletterQueue(info); 
                return info;
            }
        }
        
        static void SetupDeadletterQueue(ServiceInformation info)
        {
            // Binding has to be built from BindingType first, because the dead-letter settings are
            // applied to that binding object. A binding that is not MSMQ keeps its defaults.
            info.Binding = info.BindingType.ToBinding();
            var msmqBinding = info.Binding as NetMsmqBinding;
            if (msmqBinding == null)
            {
                return;
            }

            msmqBinding.DeadLetterQueue = DeadLetterQueue.Custom;
            msmqBinding.CustomDeadLetterQueue = new Uri("net.msmq://localhost/private/PubSubDeadLetters");
        }
    }
}
