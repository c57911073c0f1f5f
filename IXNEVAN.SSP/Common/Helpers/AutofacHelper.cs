/*
 * Static holder for an Autofac container, null until something assigns it.
 */
using Autofac;

namespace IXNEVAN.SSP.Common.Helpers
{
    public class AutofacHelper
    {
        public static IContainer Container;
    }
}
