/*
 * Configuration section whose default collection holds SharePoint connection entries, each written
 * as an add element directly inside the section.
 */
using System.Configuration;

namespace IXNEVAN.SSP.Common.Configuration
{
    public class SharePointConfiguration : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(SharePointElementCollection), AddItemName = "add")]
        public SharePointElementCollection Connections => (SharePointElementCollection)this[""];
    }
}
