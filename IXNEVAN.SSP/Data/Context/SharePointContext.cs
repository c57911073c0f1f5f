using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Configuration;
using IXNEVAN.SSP.Data.Extensions;
using IXNEVAN.SSP.Data.Interfaces;
using Microsoft.SharePoint.Client;

namespace IXNEVAN.SSP.Data.Context
{
    /// <summary>
    /// Sharepoint Context
    /// </summary>
    public class SharePointContext : ClientContext, ISharePointContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SharePointContext" /> class.
        /// </summary>
        /// <param name="key">The key from config file.</param>
        public SharePointContext(string key = null)
            : base(Settings.GetSharePointConnection(key).Url)
        {
            // The connection is looked up again because the base call cannot share a local, so the
            // same key must resolve identically both times.
            var config = Settings.GetSharePointConnection(key);

            Credentials = new System.Net.NetworkCredential(config.Username, config.Password);

            // CloudId authentication uses the process's default network credentials, not the
            // configured username and password.
            if (config.UseCloudIdNtlmAuthentication)
            {
                // Whenever the Sharepoint Context object is created, always attempt to authenticate against CloudId

                this.UseCloudIdAuthentication(System.Net.CredentialCache.DefaultNetworkCredentials);

            }
        }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <returns>Client Context</returns>
        public ClientContext GetContext()
        {
            // Returns this same instance, so disposing the result disposes this context.
            return this;   
        }

        /// <summary>
        /// Get Sharepoint Context
        /// </summary>
        /// <param name="key">The key from config file.</param>
        /// <returns>ClientContext</returns>
        public ClientContext GetContext(string key)
        {
            // Each call builds a separate context, which the caller owns and must dispose.
            return new SharePointContext(key);
        }
    }
}
