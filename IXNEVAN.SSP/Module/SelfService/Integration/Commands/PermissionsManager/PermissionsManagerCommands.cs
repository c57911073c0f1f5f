/*
 * Permission store messages keyed by a collection name and a long object id: commands add a
 * permission for a user, remove permissions on an object, and query by object or by a set of
 * roles, and results carry a status, most of them with data. Permission itself holds only an Id
 * plus the nested PermissionEnum that AddPermissionCmd uses.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager
{
    public class Permission
    {
        /// <summary>
        /// The values are explicit (Read 1, Write 2, None 99) and none is 0, so
        /// default(PermissionEnum) is an unnamed value, not None.
        /// </summary>
        public enum PermissionEnum
        {
            Read = 1,
            Write = 2,
            None = 99,
        }

        public long Id { get; set; }
    }

    // query
    public class LoadPermissionsCmdNotUsed
    {
        public LoadPermissionsCmdNotUsed(string collection, long objectId, string userId)
        {
            ObjectId = objectId;
            UserId = userId;
            Collection = collection;
        }

        public long ObjectId { get; set; }
        public string UserId { get; set; }
        public string Collection { get; set; }
    }

    // query result
    public class LoadPermissionsResult
    {
        public enum StatusEnum { OK, NotFound, Error }
        public LoadPermissionsResult(Permission[] permissions, StatusEnum status)
        {
            Permissions = permissions;
            Status = status;
        }
        public Permission[] Permissions { get; set; }
        public StatusEnum Status { get; set; }
    }

    // create
    public class AddPermissionCmd
    {
        public AddPermissionCmd(string userId, string collection, long objectId, Permission.PermissionEnum permission)
        {
            ObjectId = objectId;
            // Non-empty user ids are lowercased using the current culture, so "Alice" is stored as
            // "alice"; null or empty input leaves UserId null, even when an empty string is
            // passed.
            if (!String.IsNullOrEmpty(userId))
            {
                UserId = userId.ToLower();
            }
            // this. directs the value to the property rather than to the Permission class of the
            // same name.
            this.Permission = permission;
            Collection = collection;
        }

        public long ObjectId { get; set; }
        public string UserId { get; set; }
        public string Collection { get; set; }
        public Permission.PermissionEnum Permission { get; set; }
    }

    // delete
    public class RemovePermissionCmd
    {
        /// <summary>
        /// Unlike AddPermissionCmd, no user or permission is named here.
        /// </summary>
        public RemovePermissionCmd(string collection, long objectId)
        {
            ObjectId = objectId;
            Collection = collection;
        }

        public long ObjectId { get; set; }
        public string Collection { get; set; }
    }

    public class RemovePermissionResult
    {
        public enum StatusEnum { OK, Error }
        public RemovePermissionResult(StatusEnum status)
        {
            Status = status;
        }
        public StatusEnum Status { get; set; }
    }

    public class QueryPermissionsOnObjectCmd
    {
        public QueryPermissionsOnObjectCmd(string collection, long objectId)
        {
            Collection = collection;
            ObjectId = objectId;
        }

        public string Collection { get; set; }
        public long ObjectId { get; set; }
    }

    public class QueryPermissionsForUserCmd
    {
        /// <summary>
        /// Takes a role array rather than a single user id; its result lists (long, int) pairs,
        /// where the object query returns (string, int) pairs.
        /// </summary>
        public QueryPermissionsForUserCmd(string collection, string[] roles)
        {
            Collection = collection;
            Roles = roles;
        }

        public string Collection { get; set; }
        public string[] Roles { get; set; }
    }

    public class QueryPermissionsOnObjectResult
    {
        public enum StatusEnum { OK, Error }
        public QueryPermissionsOnObjectResult(List<Tuple<string, int>> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }
        public List<Tuple<string, int>> QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }

    public class QueryPermissionsForUserResult
    {
        public enum StatusEnum { OK, Error }
        public QueryPermissionsForUserResult(List<Tuple<long, int>> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;
        }
        public List<Tuple<long, int>> QueryResult { get; set; }
        public StatusEnum Status { get; set; }
    }
}
