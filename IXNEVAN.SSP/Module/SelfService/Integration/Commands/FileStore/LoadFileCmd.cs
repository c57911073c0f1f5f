/*
 * Requests loading one stored file by id, collection and term, and says whether the content is
 * expected as JSON or binary.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore
{
    public class LoadFileCmd
    {


        public enum FileType
        {
            Json,
            Binary
        }

        /// <summary>
        /// The numeric id is converted with ToString, so 42 becomes "42". Both constructors end
        /// with a string Id, and the file type defaults to Json.
        /// </summary>
        public LoadFileCmd(long id, string collection, String term, FileType fileType = FileType.Json)
        {
            Id = id.ToString();
            Term = term;
            Collection = collection;
            FileTypeEnum = fileType;
        }

        public LoadFileCmd(string id, string collection, String term, FileType fileType = FileType.Json)
        {
            Id = id;
            Term = term;
            Collection = collection;
            FileTypeEnum = fileType;
        }
        public string Id { get; set; }
        public FileType FileTypeEnum { get; set; }
        public string Term { get; set; }
        public string Collection { get; set; }
    }
}
