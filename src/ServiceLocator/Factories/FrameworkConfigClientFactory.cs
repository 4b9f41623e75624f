/*
 * Keeps a process-wide list of service registrations, one per key. Adding a registration drops any
 * with the same key and appends the new one, and lookups take the last match, so the newest
 * registration for a contract wins. Both operations lock the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.ServiceLocator.Models;

namespace Framework.ServiceLocator.Factories
{
    public static class FrameworkConfigClientFactory
    {
        static readonly List<ServiceInformation> Services = new List<ServiceInformation>();

        public static void AddService(ServiceInformation information)
        {
            lock (Services)
            {
                Services.RemoveAll(x => x.Key == information.Key);
                Services.Add(information);
            }
        }

        internal static ServiceInformation Find(Func<ServiceInformation, bool> match)
        {
            lock (Services)
            {
                return Services.LastOrDefault(match);
            }
        }
    }
}
