/*
 * Declares a helper class with only a parameterless constructor, and a struct grouping two long
 * identifiers and a string.
 */
namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public class CorrelationHelper
    {
        public CorrelationHelper()
        {
        }
    }

    public struct CorrelationKey {
        private long ticketid;
        private long taskid;
        private string pguid;
    }
}
