/*
 * Makes the generated service client available as a context type with no added behavior.
 */
using IXNEVAN.SSP.Data.CloudIntegration;

namespace IXNEVAN.SSP.Data.Context {
    /// <summary>
    /// Description for CloudIntegrationContext
    /// </summary>
    public class CloudIntegrationContext : CloudIntegrationClient, ICloudIntegration {

        public CloudIntegrationContext() {

        }

    }
}
