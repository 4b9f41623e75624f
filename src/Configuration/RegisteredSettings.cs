/*
 * Gives the appSettings Product value, read again on every access.
 */
using System.Configuration;

namespace Framework.Configuration
{
    public static class RegisteredSettings
    {
        public static string Product { get { return ConfigurationManager.AppSettings["Product"]; } }
    }
}
