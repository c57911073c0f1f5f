/*
 * Declares ArrayHelper, an empty helper class with no members.
 */
using System.Web;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public class ArrayHelper
    {
    }
}
