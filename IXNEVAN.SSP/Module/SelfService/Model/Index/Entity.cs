/*
 * Base for index entities, holding an id, creation and update times and a CorrolationId; Date
 * gives UpdatedAt when it is set and otherwise CreatedAt.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Model.Index
{
    public class Entity
    {
        public string EntityId { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public string CorrolationId { get; set; }

        public DateTime Date { get { return UpdatedAt.HasValue ? UpdatedAt.Value : CreatedAt; } }

    }
}
