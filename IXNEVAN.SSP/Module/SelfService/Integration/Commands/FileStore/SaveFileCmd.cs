/*
 * Requests storing a file under an id, collection and term, holding either bytes in Data or text
 * in Json depending on the constructor used.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore
{
    public class SaveFileCmd
    {
        
        /// <summary>
        /// Only this constructor sets Data, and only the two text constructors set Json; the other
        /// property stays null.
        /// </summary>
        public SaveFileCmd(string id, string collection, String term, byte[] data)
        {
            Id = id;
            Term = term;
            Data = data;
            Collection = collection;
        }
        public SaveFileCmd(string id, string collection, String term, String json)
        {
            Id = id;
            Term = term;
            Json = json;
            Collection = collection;
        }
        /// <summary>
        /// The long id becomes its decimal string, so 7 becomes "7".
        /// </summary>
        public SaveFileCmd(long id, string collection, String term, String json)
        {
            Id = id.ToString();
            Term = term;
            Json = json;
            Collection = collection;
        }
        public string Id { get; set; }
        public String Term { get; set; }
        public String Json { get; set; }

        public Byte[] Data { get; set; }
        public string Collection { get; set; }
    }
}
