using System.Text;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public static class AditroExport
    {
        /// <summary>
        /// The ticket's fields as text for the payroll import: one line a field, name=value.
        /// </summary>
        public static string generate(dynamic entity)
        {
            var export = new StringBuilder();

            // The entity must be a JObject; any other runtime type makes this cast throw.
            foreach (var field in ((JObject)entity).Properties())
            {
                // Scalars are cast to their text, so a JSON null gives an empty value. Objects and
                // arrays are written as compact one-line JSON.
                export.AppendLine(field.Name + "=" + (field.Value is JValue ? (string)field.Value : field.Value.ToString(Newtonsoft.Json.Formatting.None)));
            }

            return export.ToString();
        }
    }
}
