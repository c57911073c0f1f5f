/*
 * Exposes two self-service URLs read from the app settings. Each read goes to ConfigurationManager
 * afresh, and a missing key yields null.
 */
using System.Configuration;

namespace IXNEVAN.SSP.Module.SelfService
{
    public static class Settings
    {
        public static string SelfServiceBaseUrl
        {
           get
            {
                return ConfigurationManager.AppSettings["SelfService_BaseUrl"];
            }
        }

         public static string SelfServiceRedirectUrl
        {
            get
            {
                return ConfigurationManager.AppSettings["SelfService_RedirectUrl"];
            }
        }
    }
}
