using System.Web;
using IXNEVAN.SSP.Model.JsonModel;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public class ArrayHelper
    {
    }
}
