using Microsoft.SharePoint.Client;

namespace IXNEVAN.SSP.Data.Interfaces
{
    /// <summary>
    /// Sharepoint Interface
    /// </summary>
    public interface ISharePointContext
    {
        /// <summary>
        /// Executes the query.
        /// </summary>
        void ExecuteQuery();

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <returns>Client Context</returns>
        ClientContext GetContext();

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <param name="configKey">The config key.</param>
        /// <returns>Client Context</returns>
        ClientContext GetContext(string configKey);
    }
}
