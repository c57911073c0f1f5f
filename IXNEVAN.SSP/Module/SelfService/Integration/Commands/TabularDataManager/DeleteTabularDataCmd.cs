/*
 * Deletes one row from a tabular collection by id; the id is typed as object, so any key type
 * fits.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager
{
    public class DeleteTabularDataCmd
    {
        public DeleteTabularDataCmd(string collection, object id )
        {
            Collection = collection;
            Id = id;
        }
        public object Id { get; set; }
        public String Collection { get; set; }
    }
}
