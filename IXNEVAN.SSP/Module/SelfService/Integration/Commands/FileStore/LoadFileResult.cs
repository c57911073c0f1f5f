/*
 * Returns a loaded file as id, term, JSON text and bytes, with an OK, NotFound or Error status.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore
{
    public class LoadFileResult
    {
        public LoadFileResult(string id, String term, string json, byte[] data, LoadFileResult.StatusEnum status)
        {
            Id = id;
            Status = status;
            Term = term;
            Json = json;
            Data = data;

        }

        /// <summary>
        /// Leaves Id, Json, Data and Term null, so readers must check Status before using them.
        /// </summary>
        public LoadFileResult(LoadFileResult.StatusEnum status)
        {
            Status = status;

        }
        public string Id { get; set; }
        public string Json { get; set; }
        public byte[] Data { get; set; }
        public String Term { get; set; }
        public StatusEnum Status { get; set; }
        public enum StatusEnum
        {
            OK,
            NotFound,
            Error
        };
    }
}
