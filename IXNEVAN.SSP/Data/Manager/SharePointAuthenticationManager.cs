/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing.
 */
using Microsoft.SharePoint.Client;
using IXNEVAN.SSP.Common.Configuration;
using IXNEVAN.SSP.Common;

namespace IXNEVAN.SSP.Data.Manager
{
    public class SharePointAuthenticationManager
    {
        public SharePointAuthenticationManager()
        {
            
        }
    }
}
