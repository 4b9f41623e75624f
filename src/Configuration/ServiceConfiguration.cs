using System;
using System.Configuration;

namespace Framework.Configuration
{
    public static class ServiceConfiguration
    {
        public static event Action ConfigurationReloaded;

        // re-reads the application's configuration, then tells the registered services
        public static void Reload()
        {
            // Refreshed first so handlers of the event already read the new values.
            ConfigurationManager.RefreshSection("appSettings");
            ConfigurationReloaded?.Invoke();
        }
    }
}
