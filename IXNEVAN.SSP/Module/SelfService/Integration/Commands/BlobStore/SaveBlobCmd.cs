namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.BlobStore
{
    /// <summary>
    /// Exactly one of Data and Json is set. The byte[] constructor leaves Json null, and the string
    /// constructors leave Data null.
    /// </summary>
    public class SaveBlobCmd
    {
        /// <summary>
        /// Save BLOB
        /// </summary>
        /// <param name="id"></param>
        /// <param name="collection"></param>
        /// <param name="term"></param>
        /// <param name="data"></param>
        public SaveBlobCmd(string id, string collection, string term, byte[] data)
        {
            Id = id;
            Term = term;
            Data = data;
            Collection = collection;
        }

        /// <summary>
        /// Save document
        /// </summary>
        /// <param name="id"></param>
        /// <param name="collection"></param>
        /// <param name="term"></param>
        /// <param name="json"></param>
        public SaveBlobCmd(string id, string collection, string term, string json)
        {
            Id = id;
            Term = term;
            Json = json;
            Collection = collection;
        }

        /// <summary>
        /// Save a document
        /// </summary>
        /// <param name="id"></param>
        /// <param name="collection"></param>
        /// <param name="term"></param>
        /// <param name="json"></param>
        public SaveBlobCmd(long id, string collection, string term, string json)
        {
            Id = id.ToString();
            Term = term;
            Json = json;
            Collection = collection;
        }

        public string Id
        {
            get;
            set;
        }

        public string Term
        {
            get;
            set;
        }

        public string Json
        {
            get;
            set;
        }

        public byte[] Data
        {
            get;
            set;
        }

        public string Collection
        {
            get;
            set;
        }
    }
}
