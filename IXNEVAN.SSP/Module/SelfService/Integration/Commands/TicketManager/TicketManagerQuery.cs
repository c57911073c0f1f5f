/*
 * Ticket store messages built on the domain Ticket type: commands load, insert, open, update,
 * query and delete tickets by long id or by a whole Ticket, one message carries a single task id
 * and another a whole list of them, and results pair their data with a status.
 */
using System.Collections.Generic;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager
{
    // load
    public class LoadTicketCmd
    {
        public LoadTicketCmd(long ticketId)
        {
            TicketId = ticketId;
        }
        public long TicketId { get; set; }
    }
    // load result
    public class LoadTicketResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        public LoadTicketResult(Ticket ticket, StatusEnum status)
        {
            Ticket = ticket;
            Status = status;
        }
        public Ticket Ticket { get; set; }
        public StatusEnum Status { get; set; }
    }
    // insert
    public class InsertTicketCmd
    {
        public InsertTicketCmd(Ticket ticket)
        {
            Ticket = ticket;
        }
        public Ticket Ticket { get; set; }
    }
    // open
    public class OpenTicketCmd
    {
        public OpenTicketCmd(long id)
        {
            Id = id;
        }
        public long Id { get; set; }
    }
    // UpsertTaskIdArray
    public class UpsertTaskIdArray
    {
        /// <summary>
        /// Two adjacent longs: UpsertTaskIdArray(7, 42) sets Id 7 and TaskId 42, and swapped
        /// arguments would compile without error.
        /// </summary>
        public UpsertTaskIdArray(long id, long taskId)
        {
            Id = id;
            TaskId = taskId;
        }
        public long Id { get; set; }
        public long TaskId { get; set; }
    }

    public class UpdateTaskIdArray
    {
        public UpdateTaskIdArray(long id, List<long> taskIdList)
        {
            Id = id;
            // The list reference is stored as given, so later changes to the caller's list show
            // through TaskIdList.
            TaskIdList = taskIdList;
        }

        public long Id { get; set; }
        public List<long> TaskIdList { get; set; }
    }


    public class InsertTicketResult
    {
        public enum StatusEnum { OK, Error }
        public InsertTicketResult(long id, StatusEnum status)
        {
            Id = id;
            Status = status;
        }
        public long Id { get; set; }
        public StatusEnum Status { get; set; }
    }
    // update
    public class UpdateTicketCmd
    {
        /// <summary>
        /// A user id travels with the ticket on update, unlike InsertTicketCmd, which carries only
        /// the Ticket.
        /// </summary>
        public UpdateTicketCmd(string userId, Ticket ticket)
        {
            Ticket = ticket;
            UserId = userId;
        }

        public Ticket Ticket { get; set; }
        public string UserId { get; set; }
    }
    // query
    public class QueryTicketCmd
    {
        /// <summary>
        /// TestMode is an int with no range check, so any value passes through.
        /// </summary>
        public QueryTicketCmd(string[] roles, string query, int testMode)
        {
            Query = query;
            Roles = roles;
            TestMode = testMode;
        }
        public string Query { get; set; }
        public int TestMode { get; set; }
        public string[] Roles { get; set; }
    }
    // query result
    public class QueryTicketResult
    {
        public enum StatusEnum { OK, Error }
        public QueryTicketResult(List<Ticket> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }
        public List<Ticket> QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }
    // delete
    public class DeleteTicketCmd
    {
        public DeleteTicketCmd(long id)
        {
            Id = id;
        }
        public long Id { get; set; }
    }

    public class SetCreatedAndUpdated
    {
        /// <summary>
        /// Holds a ticket id and nothing else; no timestamps travel in the message.
        /// </summary>
        public SetCreatedAndUpdated(long id)
        {
            Id = id;
        }
        public long Id { get; set; }
    }

    // delete result
    public class DeleteTicketResult
    {
        public enum StatusEnum { OK, Error }
        /// <summary>
        /// The delete result has only OK and Error, so a missing ticket can't be reported as
        /// NotFound the way LoadTicketResult can report it.
        /// </summary>
        public DeleteTicketResult(StatusEnum status)
        {
            Status = status;
        }
        public StatusEnum Status { get; set; }
    }
}
