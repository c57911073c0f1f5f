/*
 * Extension methods on HttpRequestMessage that read the caller's remote IP address from the OWIN
 * context carried by the request.
 */
using System;
using System.Net.Http;
using IXNEVAN.SSP.Model.Models;

namespace IXNEVAN.SSP.Common.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        public static string GetClientIpAddress(this HttpRequestMessage request)
        {
            var owinContext = request.GetOwinContext();

            // Requests without an OWIN context get a fixed placeholder string instead of an
            // address.
            if (owinContext == null)
                return "unkown";

            return owinContext.Request.RemoteIpAddress;
        }

        public static SharePointHeadersModel GetSpRequestInfo(this HttpRequestMessage httpRequestMessage)
        {
            throw new Exception("fffffffffffffffffffff");
        }

    }
}
