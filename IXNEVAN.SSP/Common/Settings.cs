/*
 * Reads application settings and resolves SharePoint connections from the sharepointConnections
 * section by name. When no name is given, it falls back to the SspSpContext entry. A name with no
 * matching entry throws rather than returning null.
 */
using System;
using System.Configuration;
using System.Linq;
using IXNEVAN.SSP.Common.Configuration;

namespace IXNEVAN.SSP.Common
{
    public static class Settings
    {
        /// <summary>
        /// Each property reads appSettings on every call and returns null for a missing key.
        /// </summary>
        public static string Url { get { return ConfigurationManager.AppSettings["Url"]; } }
        public static string FileRoot { get { return ConfigurationManager.AppSettings["FileRoot"]; } }
        public static string CorsDomain { get { return ConfigurationManager.AppSettings["CorsDomain"]; } }

        public static SharePointElement GetSharePointConnection(string name = null)
        {
            var section = (SharePointConfiguration)ConfigurationManager.GetSection("sharepointConnections");

            SharePointElement connection;

            if (!string.IsNullOrEmpty(name))
            {
                // The lookup enumerates the typed collection. It matches names exactly and
                // case-sensitively and returns the first element in parse order.
                connection = section.Connections.FirstOrDefault(x => x.Name == name);

                if (connection == null)
                {
                    throw new Exception($"Configuration not found for SharePoint connection with Name: '{name}'");
                }
            }
            else
            {
                connection = section.Connections.FirstOrDefault(x => x.Name == "SspSpContext");

                if (connection == null)
                {
                    throw new Exception("Configuration not found for SharePoint connection with Name: 'SspSpContext'");
                }
            }

            return connection;
        }

    }
}
