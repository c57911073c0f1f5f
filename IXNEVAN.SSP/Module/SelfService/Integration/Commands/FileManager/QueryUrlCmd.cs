/*
 * Message carrying one URL to query; the constructor stores it as given.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class QueryUrlCmd
    {
        public QueryUrlCmd(string url)
        {
            Url = url;
        }

        public string Url { get; set; }
    }
}
