/*
 * Upsert and lookup messages for users keyed by username; the result returns one UserItem and a
 * status that includes NotFound.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.UserManager
{
    // insert or update (upsert
    public class UpsertUserCmd
    {
        public UpsertUserCmd(string username, dynamic properties)
        {
            // The UserItem is made here from the dynamic properties, so its Created time marks
            // when the command was constructed.
            UserItem = new UserItem(properties);
            Username = username;
        }

        public UserItem UserItem { get; set; }
        public string Username { get; set; }
    }
    // query
    public class QueryUserCmd
    {
        public QueryUserCmd(string username)
        {
            Username = username;
        }
        public string Username { get; set; }
    }
    // query result
    public class QueryUserResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        public QueryUserResult(UserItem queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }
        public UserItem QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }
}
