/*
 * Works with the MsgOut and MsgIn tables through Dapper over SQL Server, opening a new connection
 * on each call from the SspDbContext connection string. GetUserCmdStatus looks up a MsgOut row by
 * its id. GetUserCmdResult reads the MsgIn row for a ticket. ListDelayedTasks runs an insert into
 * MsgOut.
 */
using Dapper;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Services.DelayedTasks
{
    public class DelayedTasksService : IDelayedTasksService
    {
        /// <summary>
        /// Looked up on every call; if the SspDbContext entry is missing, the indexer returns null
        /// and reading ConnectionString throws NullReferenceException.
        /// </summary>
        private string GetConnection()
        {
            return System.Configuration.ConfigurationManager.ConnectionStrings["SspDbContext"].ConnectionString;
        }
        public object WebConfigurationManager { get; private set; }

        public UserCmdResult GetUserCmdResult(int ticketId)
        {
            using (var con = new System.Data.SqlClient.SqlConnection(GetConnection()))
            {
                con.Open();

                var list = con.Query<UserCmdResult>(@"
                    Select * from MsgIn where TicketId = @TicketId
                ", new { TicketId = ticketId });

                // SingleOrDefault gives null when the ticket has no MsgIn row and throws
                // InvalidOperationException when it has more than one.
                var item = list.SingleOrDefault();
                con.Close();
                return item;
            }
        }

        public UserCmdStatus GetUserCmdStatus(int id)
        {
            using (var con = new System.Data.SqlClient.SqlConnection(GetConnection()))
            {
                con.Open();

                var list = con.Query<UserCmdStatus>(@"
                    Select Id, TicketId, IntStatus from MsgOut where Id = @Id
                ", new { Id = id });

                // Null when no MsgOut row has this id; Cmd is not selected, so it stays 0.
                var item = list.SingleOrDefault();
                con.Close();
                return item;
            }
        }

        public List<DelayedTaskModel> ListDelayedTasks()
        {
            var Cmd = "";
            var taskItemTicketId = 0;
            using (var con = new System.Data.SqlClient.SqlConnection(GetConnection()))
            {
                con.Open();

                // The insert and SELECT CAST(SCOPE_IDENTITY() as int) run as one batch, so the
                // scalar read back is the identity of the row just inserted; Single requires
                // exactly one result row.
                taskItemTicketId = con.Query<int>(@"
                           insert MsgOut(Cmd,TicketId,ExecuteInProd,FirstName,LastName,PersonalIdentityNumber,Title,Company,Department,Location,Phone,MobilePhone,Manager,ManagedBy,ExternalEmail,MainRole,StartDate,EndDate,EndAction,IntStatus,Role,ADGroups,UserName)
                           values (@Cmd,@TicketId,@ExecuteInProd,@FirstName,@LastName,@PersonalIdentityNumber,@Title,@Company,@Department,@Location,@Phone,@MobilePhone,@Manager,@ManagedBy,@ExternalEmail,@MainRole,@StartDate,@EndDate,@EndAction,@IntStatus,@Role,@ADGroups,@UserName);
                            SELECT CAST(SCOPE_IDENTITY() as int)
                ", Cmd).Single();

                  con.Close();
            }
            return null;
        }
    }
}
