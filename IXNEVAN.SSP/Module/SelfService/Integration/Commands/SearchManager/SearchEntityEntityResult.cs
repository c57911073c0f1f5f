/*
 * Returns a search outcome as an Entity and an OK, NotFound or Error status; callers should check
 * Status before reading Entity.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.SearchManager
{
    public class SearchEntityEntityResult
    {
        
        public SearchEntityEntityResult(Entity entity, StatusEnum status)
        {
            Entity = entity;
            Status = status;

        }
        public Entity Entity { get; set; }
        public StatusEnum Status { get; set; }
        public enum StatusEnum
        {
            OK,
            NotFound,
            Error
        };
    }
}
