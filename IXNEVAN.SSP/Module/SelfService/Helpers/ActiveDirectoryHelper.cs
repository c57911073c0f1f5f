/*
 * Looks up Active Directory users and group membership for the self-service module. It queries a
 * domain through System.DirectoryServices.AccountManagement or, when an app setting holds a URL
 * prefix, a JSON web service that returns the same ActiveDirectoryUser shape. Callers pass either
 * a combined name like "CORP\jdoe", optionally after a "|"-separated prefix, which the overloads
 * split into domain and username, or the two parts directly. Most user lookups funnel into
 * GetUser(domain, username), GetUserByDn or GetUserByEmail, and the cached overloads wrap the
 * uncached ones through CacheHelper with keys built from domain and name. The UseLDAP setting set
 * to exactly "false" makes most user lookups return null without touching the directory.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Web;
using System.Net;
using Newtonsoft.Json;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Common.Configuration;
using System.Configuration;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    /// <summary>
    /// Flat copy of the directory attributes the module uses; it is built from a UserPrincipal or
    /// by JSON deserialization of a web service reply, which fills properties by matching names.
    /// </summary>
    public class ActiveDirectoryUser
    {
        public string SID { get; set; }
        /// <summary>
        /// Set from the PrincipalContext's Name, not from an attribute of the user object.
        /// </summary>
        public string Domain { get; set; }
        public string SamAccountName { get; set; }
        public string DistinguishedName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Distinguished name of the user's manager, taken from the first value of the "manager"
        /// attribute; stays null when the attribute is absent.
        /// </summary>
        public string ManagerDN { get; set; }

        /// <summary>
        /// Initialize an empty ActiveDirectoryUser object
        /// </summary>
        public ActiveDirectoryUser()
        {
        }
        /// <summary>
        /// Initialize an ActiveDirectoryUser object from a UserPrincipal object
        /// </summary>
        /// <param name="user"></param>
        public ActiveDirectoryUser(UserPrincipal user)
        {
            SID = user.Sid.Value;
            Domain = user.Context.Name;
            SamAccountName = user.SamAccountName;
            Name = user.Name;
            DistinguishedName = user.DistinguishedName;
            FirstName = user.GivenName;
            LastName = user.Surname;
            DisplayName = user.DisplayName;
            Email = user.EmailAddress;
            // A null Enabled is treated as disabled.
            Enabled = user.Enabled.HasValue ? user.Enabled.Value : false;
            // UserPrincipal has no manager property, so the attribute is read from the underlying
            // DirectoryEntry; for any other underlying type the cast yields null and ManagerDN
            // stays null.
            var de = user.GetUnderlyingObject() as System.DirectoryServices.DirectoryEntry;
            if (de != null)
            {
                // Some user objects contains "manager" attribute. Get DN
                if (de.Properties["manager"] != null && de.Properties["manager"].Count > 0)
                {
                    ManagerDN = de.Properties["manager"][0].ToString();
                }
            }
        }
    }

    /// <summary>
    /// Stateless helpers; the only shared state is what CacheHelper holds under keys beginning with
    /// CACHE_KEY.
    /// </summary>
    public static class ActiveDirectoryHelper
    {
        /// <summary>
        /// Prefix for every cache key built here; the methods append a second '.' and a method tag,
        /// e.g. ".GetUser-CORP.jdoe".
        /// </summary>
        private const string CACHE_KEY = "IXNEVAN.E.NHibernate.ActiveDirectoryHelper.";

        /// <summary>
        /// Takes a username like DOMAIN\user and returns just the username.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string RemoveUsernamePrefix(string s)
        {
            // Null and empty input are returned unchanged.
            if (string.IsNullOrEmpty(s))
                return s;
            // Only the segment after the first backslash is kept: "CORP\jdoe" gives "jdoe",
            // "\jdoe" gives "jdoe" and "a\b\c" gives "b"; input without a backslash is returned as
            // is.
            string[] parts = s.Split(new[] {'\\'});
            if (parts.Length > 1)
            {
                return parts[1];
            }

            return s;
        }

        /// <summary>
        /// Get a user from Active Directory
        /// Results are cached for the given number of minutes.
        /// </summary>
        /// <param name="usernameWithDomain">Username to look up, including the domain, e.g. DOMAIN\user</param>
        /// <param name="cacheMinutes">Minutes to hold data in the cache</param>
        /// <returns>User information as ActiveDirectoryUser, or null if not found</returns>
        public static ActiveDirectoryUser GetUser(string usernameWithDomain, int cacheMinutes)
        {
            if (String.IsNullOrEmpty(usernameWithDomain)) { 
                return null;
            }
            // Only the exact lowercase string "false" turns lookups off; a missing setting or
            // "False" leaves them on.
            if ("false".Equals(ConfigurationManager.AppSettings["UseLDAP"])){
                return null;
            }
            // Keeps the last "|"-separated segment and splits it on backslash: "X|CORP\jdoe" gives
            // ["CORP","jdoe"]. Empty segments are dropped, so "jdoe", "CORP\" and "a\b\c" do not
            // give exactly two parts and throw.
            var user = usernameWithDomain.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Last();
            var parts = user.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2) throw new ApplicationException("Cannot get Active Directory groups for user " + user + ". Username has wrong format.");

            var ret = GetUser(parts[0], parts[1], cacheMinutes);

            return ret;
        }

        /// <summary>
        /// Uncached form of the combined-name lookup, with the same splitting and format rule as
        /// the cached overload, ending in GetUser(domain, username).
        /// </summary>
        public static ActiveDirectoryUser GetUser(string usernameWithDomain)
        {
            if (String.IsNullOrEmpty(usernameWithDomain))
            {
                return null;
            }
            if ("false".Equals(ConfigurationManager.AppSettings["UseLDAP"])){
                return null;
            }
            var user = usernameWithDomain.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Last();
            var parts = user.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2) throw new ApplicationException("Cannot get Active Directory groups for user " + user + ". Username has wrong format.");

            var ret = GetUser(parts[0], parts[1]);

            return ret;
        }

        /// <summary>
        /// Get a user from Active Directory
        /// Results are cached for the given number of minutes.
        /// </summary>
        /// <param name="domain">Domain of the user</param>
        /// <param name="username">Username to look up</param>
        /// <param name="cacheMinutes">Minutes to hold data in the cache</param>
        /// <returns>User information as ActiveDirectoryUser, or null if not found</returns>
        public static ActiveDirectoryUser GetUser(string domain, string username, int cacheMinutes)
        {
            if (string.IsNullOrEmpty(domain)) { 
                return null;
            }
            if (string.IsNullOrEmpty(username)){
                return null;
            }
            if ("false".Equals(ConfigurationManager.AppSettings["UseLDAP"])){
                return null;
            }
            // The key is per domain and username, e.g. CACHE_KEY + ".GetUser-CORP.jdoe", so the
            // same account name in another domain gets its own entry; the expiry is absolute,
            // cacheMinutes after now in UTC (15 gives a point 15 minutes ahead).
            var cacheKey = ActiveDirectoryHelper.CACHE_KEY + ".GetUser-" + domain + "." + username;
            var absoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(cacheMinutes);

            // The factory runs the uncached lookup, which itself goes through the web service when
            // FindByUsername is set.
            var fromCache = CacheHelper.Storage<ActiveDirectoryUser>(cacheKey, absoluteExpiration, () =>
            {
                // Populate the cache
                var ret = GetUser(domain, username);
                return ret;
            });

            return fromCache;
        }

        /// <summary>
        /// Turns an email address into a SamAccountName when possible. Input containing "@" is
        /// looked up by email and replaced with the found SamAccountName; otherwise, or when no
        /// user or no SamAccountName is found, the input comes back unchanged. Empty arguments or
        /// UseLDAP "false" give null.
        /// </summary>
        public static string ensureUsername(string domain, string usernameOrEmail)
        {
            if (string.IsNullOrEmpty(domain))
            {
                return null;
            }
            if (string.IsNullOrEmpty(usernameOrEmail))
            {
                return null;
            }
            if ("false".Equals(ConfigurationManager.AppSettings["UseLDAP"]))
            {
                return null;
            }
            if (usernameOrEmail.Contains("@")) { 
                ActiveDirectoryUser user= GetUserByEmail(domain, usernameOrEmail);
                if(user!=null&& !String.IsNullOrEmpty(user.SamAccountName))
                {
                    return user.SamAccountName;
                }
            }

            return usernameOrEmail;
        }

        /// <summary>
        /// Finds a user by email address, through the FindByEmail web service when that setting is
        /// non-empty, otherwise with a directory search.
        /// </summary>
        public static ActiveDirectoryUser GetUserByEmail(string domain, string email)
        {
            if (string.IsNullOrEmpty(domain))
            {
                return null;
            }
            if (string.IsNullOrEmpty(email))
            {
                return null;
            }

            if ("false".Equals(ConfigurationManager.AppSettings["UseLDAP"]))
            {
                return null;
            }
            string findByEmail = ConfigurationManager.AppSettings["FindByEmail"];
            if (!string.IsNullOrEmpty(findByEmail))
            {
                // The setting is used as a URL prefix with the email appended.
                return GetUserByEmailWithRest(domain, email, findByEmail);
            }

            // Query by example: a UserPrincipal with only EmailAddress set makes PrincipalSearcher
            // match users whose mail equals the given address.
            var ctx = new PrincipalContext(ContextType.Domain, domain);
            UserPrincipal qbeUser = new UserPrincipal(ctx);
            qbeUser.EmailAddress = email;
            PrincipalSearcher ps = new PrincipalSearcher(qbeUser);
            PrincipalSearchResult<Principal> result = ps.FindAll();
            // Only the first match is used; its SamAccountName is resolved again through
            // GetUser(domain, username) to build the result, and null is returned when nothing
            // matches.
            foreach (Principal p in result)
            {
                return GetUser(domain, p.SamAccountName);
            }
            return null;
        }
        /// <summary>
        /// Display name: "" for an empty username, the username itself when UseLDAP is "false" or
        /// the user has no first name, otherwise first and last name joined by a space ("Ann" with
        /// no surname gives "Ann ").
        /// </summary>
        public static string getNiceName(string domain, string username)
        {
            if (String.IsNullOrEmpty(username))
            {
                return "";
            }
            if ("false".Equals(ConfigurationManager.AppSettings["UseLDAP"]))
            {
                return username;
            }
            // With an empty domain and no FindByUsername setting, this call throws
            // ArgumentNullException instead of falling back to the username.
            ActiveDirectoryUser user = GetUser(domain, username);
            if (user != null && !String.IsNullOrEmpty(user.FirstName))
            {
                string ret = user.FirstName + " " + user.LastName;
                return ret;
            }
            return username;
        }
        /// <summary>
        /// Resolves a user from a distinguished name, such as an ActiveDirectoryUser.ManagerDN
        /// value.
        /// </summary>
        public static ActiveDirectoryUser GetUserByDn(string domain, string userDn)
        {
            if (string.IsNullOrEmpty(userDn)){
                return null;
            }
            if ("false".Equals(ConfigurationManager.AppSettings["UseLDAP"])){
                return null;
            }
            string findByDN = ConfigurationManager.AppSettings["FindByDN"];
            if (!string.IsNullOrEmpty(findByDN))
            {
                // The DN is appended to the FindByDN URL prefix; failures are logged and give
                // null.
                return GetUserWithRest(userDn, findByDN);
            }

            // The domain is needed only for the directory path, so this check comes after the web
            // service branch.
            if (String.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");
            if (String.IsNullOrEmpty(userDn)) throw new ArgumentNullException("userDn");

            using (PrincipalContext ctx = new PrincipalContext(ContextType.Domain, domain))
            {
                // Both the context and the principal are disposed on leaving the using blocks,
                // which is why the ActiveDirectoryUser copy is made inside them.
                using (UserPrincipal user = UserPrincipal.FindByIdentity(ctx, userDn))
                {
                    if (user != null)
                    {
                        var ret = new ActiveDirectoryUser(user);
                        return ret;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uncached core lookup that the other user overloads and caches funnel into; returns null
        /// for an empty username, UseLDAP "false" or no match.
        /// </summary>
        public static ActiveDirectoryUser GetUser(string domain, string username)
        {
            if (string.IsNullOrEmpty(username)){
                return null;
            }
            if ("false".Equals(ConfigurationManager.AppSettings["UseLDAP"])){
                return null;
            }
            string findByUsername = ConfigurationManager.AppSettings["FindByUsername"];
            if (!string.IsNullOrEmpty(findByUsername))
            {
                // The request URL is the FindByUsername value followed by the username; the domain
                // does not enter it.
                return GetUserWithRest(domain, username, findByUsername);
            }

            if (String.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");
            if (String.IsNullOrEmpty(username)) throw new ArgumentNullException("username");

            using (PrincipalContext ctx = new PrincipalContext(ContextType.Domain, domain))
            {
                // FindByIdentity matches the given value against several identity forms, such as
                // SamAccountName or user principal name.
                using (UserPrincipal user = UserPrincipal.FindByIdentity(ctx, username))
                {
                    if (user != null)
                    {
                        var ret = new ActiveDirectoryUser(user);
                        return ret;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches a user as JSON from rest + email with UTF-8 decoding; a body of exactly "null"
        /// means not found. There is no try/catch here, so download and parse exceptions reach the
        /// caller.
        /// </summary>
        public static ActiveDirectoryUser GetUserByEmailWithRest(string domain, string email, string rest)
        {
            using (WebClient wc = new WebClient())
            {
                wc.Encoding = System.Text.Encoding.UTF8;
                string jsonWs = wc.DownloadString(rest + email);
                if (!jsonWs.Equals("null"))
                {
                    ActiveDirectoryUser user = JsonConvert.DeserializeObject<ActiveDirectoryUser>(jsonWs);
                    return user;
                }
            }

            return null;
        }

        /// <summary>
        /// Same JSON exchange keyed by username; any exception is logged and turned into null, so a
        /// service outage returns the same as an unknown user.
        /// </summary>
        public static ActiveDirectoryUser GetUserWithRest(string domain, string username, string rest)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = System.Text.Encoding.UTF8;
                    string jsonWs = wc.DownloadString(rest + username);
                    // The service reports "not found" as the literal JSON null; any other body is
                    // mapped to ActiveDirectoryUser by property name.
                    if (!jsonWs.Equals("null"))
                    {
                        ActiveDirectoryUser user = JsonConvert.DeserializeObject<ActiveDirectoryUser>(jsonWs);
                        return user;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("error", e);
            }

            return null;
        }

        /// <summary>
        /// Variant keyed by distinguished name; the DN is appended to the URL, with the same null
        /// and error handling as the username variant.
        /// </summary>
        public static ActiveDirectoryUser GetUserWithRest(string usernameDn, string rest)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = System.Text.Encoding.UTF8;
                    string jsonWs = wc.DownloadString(rest + usernameDn);
                    if (!jsonWs.Equals("null"))
                    {
                        ActiveDirectoryUser user = JsonConvert.DeserializeObject<ActiveDirectoryUser>(jsonWs);
                        return user;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("error", e);
            }

            return null;
        }

        /// <summary>
        /// Returns the user's manager resolved within ctx, or null when user is null, has no
        /// underlying DirectoryEntry or manager attribute, or the manager's DN is not found.
        /// </summary>
        public static ActiveDirectoryUser GetManager(PrincipalContext ctx, UserPrincipal user)
        {
            if (user != null)
            {
                var de = user.GetUnderlyingObject() as System.DirectoryServices.DirectoryEntry;
                if (de != null)
                {
                    // Some user objects contains "manager" attribute. Get DN
                    if (de.Properties["manager"] != null && de.Properties["manager"].Count > 0)
                    {
                        string managerDN = de.Properties["manager"][0].ToString();
                        var managerPrincipal = UserPrincipal.FindByIdentity(ctx, managerDN);
                        return managerPrincipal == null ? null : new ActiveDirectoryUser(managerPrincipal);
                    }
                }
            }
            return null;
        }

        public static IEnumerable<ActiveDirectoryUser> GetManagers(PrincipalContext ctx, UserPrincipal user, bool recursive = true)
        {
            List<ActiveDirectoryUser> ret = new List<ActiveDirectoryUser>();
            // Walks up the management chain: each manager found is looked up again by
            // SamAccountName to get a UserPrincipal whose manager is read next, and the loop ends
            // when GetManager returns null. For jdoe reporting to A and A to B, with B having no
            // manager, the result is [A, B].
            for (ActiveDirectoryUser manager = GetManager(ctx, user); manager != null; manager = GetManager(ctx, UserPrincipal.FindByIdentity(ctx, manager.SamAccountName)))
            {
                ret.Add(manager);
            }
            return ret;
        }

        /// <summary>
        /// Check if a user is in a specific group.
        /// </summary>
        /// <param name="usernameWithDomain"></param>
        /// <param name="groupName"></param>
        /// <param name="cacheMinutes"></param>
        /// <returns></returns>
        public static bool IsUserInGroup(string usernameWithDomain, string groupName, int cacheMinutes = 0)
        {
            // Same "|" and backslash splitting as GetUser: "CORP\jdoe" checks jdoe in domain CORP,
            // and other shapes throw ApplicationException.
            var user = usernameWithDomain.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Last();
            var parts = user.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2) throw new ApplicationException("Cannot get Active Directory groups for user " + user + ". Username has wrong format.");

            var ret = IsUserInGroup(parts[0], parts[1], groupName, cacheMinutes);

            return ret;
        }

        /// <summary>
        /// Check if a user is in a specific group.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="username"></param>
        /// <param name="groupName"></param>
        /// <param name="cacheMinutes"></param>
        /// <returns></returns>
        public static bool IsUserInGroup(string domain, string username, string groupName, int cacheMinutes = 0)
        {
            // A non-empty IsUserInGroup setting returns false before any argument check, so every
            // membership test fails in that configuration.
            string stringGetGroupMembers = ConfigurationManager.AppSettings["IsUserInGroup"];
            if (!string.IsNullOrEmpty(stringGetGroupMembers))
            {
                return false;
            }

            if (String.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");
            if (String.IsNullOrEmpty(username)) throw new ArgumentNullException("username");
            if (String.IsNullOrEmpty(groupName)) throw new ArgumentNullException("groupName");

            // A cacheMinutes of 0 or below skips the cache and queries the directory on each call.
            var members = cacheMinutes > 0 ? GetGroupMembers(domain, groupName, cacheMinutes) : GetGroupMembers(domain, groupName);
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].Equals(username, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Get all members
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="groupName"></param>
        /// <param name="cacheMinutes"></param>
        /// <returns></returns>
        public static List<string> GetGroupMembers(string domain, string groupName, int cacheMinutes)
        {
            if (String.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");
            if (String.IsNullOrEmpty(groupName)) throw new ArgumentNullException("groupName");

            // One cache entry per domain and group, e.g. CACHE_KEY +
            // ".GetGroupMembers-CORP.Admins", holding the whole member list.
            var cacheKey = ActiveDirectoryHelper.CACHE_KEY + ".GetGroupMembers-" + domain + "." + groupName;
            var absoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(cacheMinutes);
            var fromCache = CacheHelper.Storage<List<string>>(cacheKey, absoluteExpiration, () =>
            {
                // Populate the cache
                var ret = GetGroupMembers(domain, groupName);
                return ret;
            });

            return fromCache;
        }

        /// <summary>
        /// Get all members
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static List<string> GetGroupMembers(string domain, string groupName)
        {
            List<string> ret = new List<string>();

            // A non-empty GetGroupMembers setting makes this return an empty list, which
            // IsUserInGroup then reads as not a member.
            string stringGetGroupMembers = ConfigurationManager.AppSettings["GetGroupMembers"];
            if (!string.IsNullOrEmpty(stringGetGroupMembers))
            {
                return ret;
            }


            if (String.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");
            if (String.IsNullOrEmpty(groupName)) throw new ArgumentNullException("groupName");

            using (var ctx = new PrincipalContext(ContextType.Domain, domain))
            {
                using (GroupPrincipal group = GroupPrincipal.FindByIdentity(ctx, groupName))
                {
                    // An unknown group gives an empty list rather than an error.
                    if (group == null) return ret;

                    // GetMembers(true) expands nested groups, so users reached through member
                    // groups are included; only each principal's SamAccountName is kept.
                    foreach (Principal p in group.GetMembers(true)) ret.Add(p.SamAccountName);
                }
            }

            return ret;
        }
    }
}
