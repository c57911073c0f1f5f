using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using Dapper;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Services.MsgInOut
{
    /// <summary>
    /// The account provisioning queue (tables MsgOut and MsgIn, see MsgInOut.sql): MsgOut holds the account commands for
    /// the provisioning job, MsgIn its answers. TicketId is the id of the task that waits for the answer.
    /// </summary>
    public class MsgInOutService : IMsgInOutService
    {
        /// <summary>
        /// Returns an already opened connection, which the caller owns and disposes. A missing
        /// SspDbContext entry throws here.
        /// </summary>
        private IDbConnection GetConnection()
        {
            var connectionString = ConfigurationManager.ConnectionStrings["SspDbContext"];
            var connection = DbProviderFactories.GetFactory(connectionString.ProviderName).CreateConnection();
            connection.ConnectionString = connectionString.ConnectionString;
            connection.Open();
            return connection;
        }

        public int CreateUser(UserModelCmd user)
        {
            using (var con = GetConnection())
            {
                con.Execute(@"
                    insert into MsgOut(Cmd,TicketId,ExecuteInProd,FirstName,LastName,Title,Company,Location,Phone,MobilePhone,Manager,ManagedBy,ExternalEmail,MainRole,StartDate,EndDate,EndAction,IntStatus,Role,ADGroups,UserName,CreateEmail)
                    values (@Cmd,@TicketId,@ExecuteInProd,@FirstName,@LastName,@Title,@Company,@Location,@Phone,@MobilePhone,@Manager,@ManagedBy,@ExternalEmail,@MainRole,@StartDate,@EndDate,@EndAction,@IntStatus,@Role,@ADGroups,@UserName,@CreateEmail)
                ", user);

                // The returned id is the highest MsgOut Id for this TicketId, read in a separate
                // query after the insert.
                return con.Query<int>("select max(Id) from MsgOut where TicketId = @TicketId", new { user.TicketId }).Single();
            }
        }

        public int CreateMsgIn(MsgIn msg)
        {
            using (var con = GetConnection())
            {
                con.Execute(@"
                    insert into MsgIn(TicketId,UserName,Email,Pwd,IntStatus,ErrorMessage)
                    values (@TicketId,@UserName,@Email,@Pwd,@IntStatus,@ErrorMessage)
                ", msg);

                // Same read-back as CreateUser: the highest MsgIn Id for the TicketId.
                return con.Query<int>("select max(Id) from MsgIn where TicketId = @TicketId", new { msg.TicketId }).Single();
            }
        }

        public void UpdateMsgOutStatus(long id, int status)
        {
            using (var con = GetConnection())
            {
                // An unknown id updates no row and raises no error.
                con.Execute("update MsgOut set IntStatus = @Status where Id = @Id", new { Id = id, Status = status });
            }
        }

        public void UpdateMsgInStatus(int id, int status)
        {
            using (var con = GetConnection())
            {
                con.Execute("update MsgIn set IntStatus = @Status where Id = @Id", new { Id = id, Status = status });
            }
        }

        /// <summary>
        /// The latest account command for the task.
        /// </summary>
        public UserCmdStatus GetUserCmdStatusByTicketId(int ticketId)
        {
            using (var con = GetConnection())
            {
                // Null when the task has no command.
                return con.Query<UserCmdStatus>("select Id, TicketId, IntStatus, Cmd from MsgOut where TicketId = @TicketId order by Id desc", new { TicketId = ticketId }).FirstOrDefault();
            }
        }

        /// <summary>
        /// The commands the provisioning job has not taken yet.
        /// </summary>
        public List<MsgOut> getNewMsgOut()
        {
            using (var con = GetConnection())
            {
                // Columns are mapped onto MsgOut by name.
                return con.Query<MsgOut>("select * from MsgOut where IntStatus = 0").ToList();
            }
        }

        /// <summary>
        /// The answers not handled yet (handled ones get status 10, or 11 when their task is missing).
        /// </summary>
        public List<MsgIn> getNewMsgIn()
        {
            using (var con = GetConnection())
            {
                return con.Query<MsgIn>("select * from MsgIn where IntStatus < 10").ToList();
            }
        }
    }
}
