/*
 * Exception carrying no message or data, thrown to signal a failed authorization check.
 */
using System;

namespace IXNEVAN.SSP.Common.Exceptions
{
    public class NotAuthorizedException : Exception
    {
        public NotAuthorizedException()
            : base()
        {}
    }
}
