// Stand-in for System.DirectoryServices.AccountManagement (Mono lacks it, and no domain can be had here): the members
// ActiveDirectoryHelper calls, answering from the directory file named by the appSetting "DirectoryFile":
// { "users": [ { "samAccountName", "givenName", "surname", "displayName", "email", "distinguishedName", "sid", "manager" (a DN), "enabled" } ],
//   "groups": [ { "name", "members": [ samAccountName or group name ] } ] }
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Newtonsoft.Json;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Domain
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType, string name)
        {
            Name = name;
            Directory = JsonConvert.DeserializeObject<DirectoryFile>(File.ReadAllText(ConfigurationManager.AppSettings["DirectoryFile"]));
        }

        public string Name { get; }

        internal DirectoryFile Directory { get; }

        public void Dispose()
        {
        }

        internal class DirectoryFile
        {
            public List<DirectoryUser> Users { get; set; } = new List<DirectoryUser>();

            public List<DirectoryGroup> Groups { get; set; } = new List<DirectoryGroup>();
        }

        internal class DirectoryUser
        {
            public string SamAccountName { get; set; }
            public string GivenName { get; set; }
            public string Surname { get; set; }
            public string DisplayName { get; set; }
            public string Email { get; set; }
            public string DistinguishedName { get; set; }
            public string Sid { get; set; }
            public string Manager { get; set; }
            public bool Enabled { get; set; } = true;
        }

        internal class DirectoryGroup
        {
            public string Name { get; set; }
            public List<string> Members { get; set; } = new List<string>();
        }
    }

    public abstract class Principal : IDisposable
    {
        public PrincipalContext Context { get; protected set; }

        public string SamAccountName { get; set; }

        public string Name { get; set; }

        public string DistinguishedName { get; protected set; }

        public SecurityIdentifier Sid { get; protected set; }

        public abstract object GetUnderlyingObject();

        public void Dispose()
        {
        }
    }

    public class UserPrincipal : Principal
    {
        private readonly string _manager;

        public UserPrincipal(PrincipalContext context)
        {
            Context = context;
        }

        private UserPrincipal(PrincipalContext context, PrincipalContext.DirectoryUser user) : this(context)
        {
            SamAccountName = user.SamAccountName;
            Name = user.DisplayName ?? user.SamAccountName;
            DistinguishedName = user.DistinguishedName;
            Sid = string.IsNullOrEmpty(user.Sid) ? null : new SecurityIdentifier(user.Sid);
            GivenName = user.GivenName;
            Surname = user.Surname;
            DisplayName = user.DisplayName;
            EmailAddress = user.Email;
            Enabled = user.Enabled;
            _manager = user.Manager;
        }

        public string GivenName { get; set; }

        public string Surname { get; set; }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        public bool? Enabled { get; set; }

        public override object GetUnderlyingObject()
        {
            var entry = new DirectoryEntry();
            if (!string.IsNullOrEmpty(_manager))
            {
                entry.Properties["manager"] = new PropertyValueCollection { _manager };
            }
            return entry;
        }

        /// <summary>Finds a user by sAMAccountName, distinguished name, e-mail address or SID.</summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            var user = context.Directory.Users.FirstOrDefault(x => new[] { x.SamAccountName, x.DistinguishedName, x.Email, x.Sid }
                .Any(v => string.Equals(v, identityValue, StringComparison.OrdinalIgnoreCase)));
            return user == null ? null : new UserPrincipal(context, user);
        }

        internal static IEnumerable<UserPrincipal> All(PrincipalContext context)
        {
            return context.Directory.Users.Select(x => new UserPrincipal(context, x));
        }
    }

    public class GroupPrincipal : Principal
    {
        private readonly PrincipalContext.DirectoryGroup _group;

        private GroupPrincipal(PrincipalContext context, PrincipalContext.DirectoryGroup group)
        {
            Context = context;
            _group = group;
            SamAccountName = group.Name;
            Name = group.Name;
        }

        public override object GetUnderlyingObject()
        {
            return new DirectoryEntry();
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            var group = context.Directory.Groups.FirstOrDefault(x => string.Equals(x.Name, identityValue, StringComparison.OrdinalIgnoreCase));
            return group == null ? null : new GroupPrincipal(context, group);
        }

        /// <summary>The group's users; with recursive, the users of its member groups too.</summary>
        public PrincipalSearchResult<Principal> GetMembers(bool recursive)
        {
            var members = new List<Principal>();
            foreach (var member in _group.Members)
            {
                var group = FindByIdentity(Context, member);
                if (group == null)
                {
                    members.Add((Principal)UserPrincipal.FindByIdentity(Context, member) ?? new UserPrincipal(Context) { SamAccountName = member, Name = member });
                }
                else if (recursive && group._group != _group)
                {
                    members.AddRange(group.GetMembers(true));
                }
                else
                {
                    members.Add(group);
                }
            }
            return new PrincipalSearchResult<Principal>(members);
        }
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> _results;

        internal PrincipalSearchResult(IEnumerable<T> results)
        {
            _results = results;
        }

        public IEnumerator<T> GetEnumerator() => _results.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Query by example: the users whose e-mail address is the filter's.</summary>
    public class PrincipalSearcher
    {
        private readonly UserPrincipal _filter;

        public PrincipalSearcher(Principal queryFilter)
        {
            _filter = (UserPrincipal)queryFilter;
        }

        public PrincipalSearchResult<Principal> FindAll()
        {
            return new PrincipalSearchResult<Principal>(UserPrincipal.All(_filter.Context)
                .Where(x => string.Equals(_filter.EmailAddress, x.EmailAddress, StringComparison.OrdinalIgnoreCase))
                .ToList<Principal>());
        }
    }
}

namespace System.DirectoryServices
{
    /// <summary>The directory object behind a principal: its attributes.</summary>
    public class DirectoryEntry
    {
        public PropertyCollection Properties { get; } = new PropertyCollection();
    }

    /// <summary>An attribute that the object lacks reads as an empty collection.</summary>
    public class PropertyCollection
    {
        private readonly Dictionary<string, PropertyValueCollection> _values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        public PropertyValueCollection this[string propertyName]
        {
            get { return _values.TryGetValue(propertyName, out var values) ? values : new PropertyValueCollection(); }
            set { _values[propertyName] = value; }
        }
    }

    public class PropertyValueCollection : List<object>
    {
    }
}
