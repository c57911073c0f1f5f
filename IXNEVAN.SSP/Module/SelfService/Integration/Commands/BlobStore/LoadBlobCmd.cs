/*
 * Message asking to load a blob by its URL, which the constructor stores unchanged.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.BlobStore
{
    public class LoadBlobCmd
    {
        public LoadBlobCmd(string url)
        {
            Url = url;
        }

        public string Url
        {
            get;
            set;
        }
    }
}
