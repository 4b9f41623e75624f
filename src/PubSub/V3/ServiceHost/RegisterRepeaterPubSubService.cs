/*
 * Describes the repeater host's queued IPublish and ISubscribe endpoints and adds them to the
 * client factory, both when Register is called and again on every configuration reload. It follows
 * RegisterPubSubService, except that the queue paths name the RepeaterServiceHost and the keys are
 * built inline.
 */
using System;
using System.ServiceModel;
using Framework.Configuration;
using Framework.ServiceLocator;
using Framework.ServiceLocator.Factories;
using Framework.ServiceLocator.Models;

namespace Framework.PubSub.V3.Interfaces
{
    internal class RegisterRepeaterPubSubService
    {
        /// <summary>
        /// Internal to this assembly. Each call subscribes UpdateServices to the reload event once
        /// more.
        /// </summary>
        internal static void Register()
        {
            UpdateServices();
            ServiceConfiguration.ConfigurationReloaded += UpdateServices;
        }

        static void UpdateServices()
        {
            FrameworkConfigClientFactory.AddService(NetMsmqPubSubPublish);
            FrameworkConfigClientFactory.AddService(NetMsmqPubSubSubscribe);
        }

        static ServiceInformation NetMsmqPubSubPublish
        {
            get
            {
                // The key string equals RegisterPubSubService.PublishKey for the same product,
                // while the endpoint names the repeater host, for example
                // private/X.PubSub.V3.RepeaterServiceHost/Service.svc for product X.
                var info = new ServiceInformation
                {
                    BindingType = BindingType.NetMsmqBindingPrivate,
                    Contract = typeof(IPublish).FullName,
                    Endpoint = string.Format("private/{0}.PubSub.V3.RepeaterServiceHost/Service.svc", RegisteredSettings.Product),
                    Key = string.Format("{0}PubsubserviceV3ServicehostnetMsmqIPublish", RegisteredSettings.Product),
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
                // The key here likewise matches RegisterPubSubService.SubscribeKey.
                var info = new ServiceInformation
                {
                    BindingType = BindingType.NetMsmqBindingPrivate,
                    Contract = typeof(ISubscribe).FullName,
                    Endpoint = string.Format("private/{0}.PubSub.V3.RepeaterServiceHost/Service.svc", RegisteredSettings.Product),
                    Key = string.Format("{0}PubsubserviceV3ServicehostnetMsmqISubscribe", RegisteredSettings.Product),
                    Machine = "localhost",
                    Port = 0
                };

                SetupDeadletterQueue(info); 

                return info;
            }
        }

        static void SetupDeadletterQueue(ServiceInformation info)
        {
            info.Binding = info.BindingType.ToBinding();

            var msmqBinding = info.Binding as NetMsmqBinding;
            if (msmqBinding == null)
            {
                return;
            }

            // Undeliverable messages go to the local PubSubDeadLetters private queue, which the
            // main service host's descriptions also use.
            msmqBinding.DeadLetterQueue = DeadLetterQueue.Custom;
            msmqBinding.CustomDeadLetterQueue = new Uri("net.msmq://localhost/private/PubSubDeadLetters");
        }
    }
}
