/*
 * Defines two shapes of a workflow document. Entity is a plain class with an untyped Id,
 * row-created and row-updated fields, and the document columns. Ticket is the persisted
 * BaseDomainEntity form and adds a manager, current owner, status and test mode. Its members
 * marked NotMapped are left out of storage by Entity Framework.
 */
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    /// <summary>
    /// This Entity has no link to Index.Entity beyond the shared name; they sit in different
    /// namespaces, so a file's using directives decide which one it gets.
    /// </summary>
    public class Entity
    {
        public Entity()
        {

        }
        public object Id { get; set; }
        public string RowCreatedBy { get; set; }
        public string RowUpdatedBy { get; set; }
        public string RowCreatedByStr { get; set; }
        public string RowUpdatedByStr { get; set; }
        public DateTime? RowCreatedDtUtc { get; set; }
        public DateTime? RowUpdatedDtUtc { get; set; }
        public string DocumentType { get; set; }
        public string WorkflowGuid { get; set; }
        public string DocumentName { get; set; }
        public string Title { get; set; }
        public string Json { get; set; }
        public string WorkflowState { get; set; }
    }
    public class Ticket : BaseDomainEntity
    {
        public Ticket()
        {
            // Starts as an empty array, so a new Ticket never exposes a null TaskIdArray before it
            // is filled.
            TaskIdArray = new Int64[0];
        }

        public string DocumentType { get; set; }

        public string WorkflowGuid { get; set; }

        public string DocumentName { get; set; }

        public string Title { get; set; }

        public string Json { get; set; }

        public string Manager { get; set; }

        public string CurrentOwner { get; set; }

        public string WorkflowState { get; set; }

        public TicketStatusEnum Status { get; set; }

        public int testMode { get; set; }
        [NotMapped]
        public object DynamicButtons { get; set; }

        [NotMapped]
        public object OptionLists { get; set; }

        [NotMapped]
        public string RowCreatedByStr { get; set; }
        [NotMapped]
        public string RowUpdatedByStr { get; set; }
        [NotMapped]
        public string ManagerStr { get; set; }

        [NotMapped]
        public long[] TaskIdArray { get; set; }
    }
}
