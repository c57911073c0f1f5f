/*
 * Names one item to delete by its numeric id within a collection; both values are stored
 * unchecked.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class DeleteFileItemCmd
    {
        public DeleteFileItemCmd(String collection, long id)
        {
            Collection = collection;
            Id = id;
        }
        public long Id { get; set; }
        public String Collection { get; set; }
    }
}
