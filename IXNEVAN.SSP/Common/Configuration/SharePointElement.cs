/*
 * Maps one add entry of the SharePoint connections section. Name and url are required and name is
 * the key; the username, password and NTLM flag attributes are optional.
 */
using System.Configuration;

namespace IXNEVAN.SSP.Common.Configuration
{
    public class SharePointElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name => (string)this["name"];

        [ConfigurationProperty("url", IsRequired = true)]
        public string Url => (string)this["url"];

        [ConfigurationProperty("username", IsRequired = false)]
        public string Username => (string)this["username"];

        [ConfigurationProperty("password", IsRequired = false)]
        public string Password => (string)this["password"];

        [ConfigurationProperty("useCloudIdNtlmAuthentication", IsRequired = false)]
        public bool UseCloudIdNtlmAuthentication => (bool)this["useCloudIdNtlmAuthentication"];
    }
}
