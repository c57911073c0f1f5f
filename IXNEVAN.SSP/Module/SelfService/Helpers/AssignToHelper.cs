/*
 * Turns a semicolon-separated list of recipients into a string array. Each entry that looks like
 * an email address is looked up in Active Directory, using the domain from the "Domain" app
 * setting, and replaced by that user's account name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public class AssignToHelper
    {
        //converts email to username if it exists.. returns array of string..
        public static string[] ToArray(string s)
        {
            string domain = ConfigurationManager.AppSettings["Domain"];
            var list = new List<string>();
            // A null or empty input skips the loop and yields an empty array.
            if (!String.IsNullOrEmpty(s))
            {
                string[] splitArray = s.Split(';');
                foreach (var item in splitArray)
                {
                    var newItem = item;
                    // Only entries containing both "@" and "." are looked up; anything else is
                    // kept as written.
                    if (item.Contains("@") && item.Contains("."))
                    {
                        var user = ActiveDirectoryHelper.GetUserByEmail(domain, item);
                        if (user != null)
                        {
                            if (!String.IsNullOrEmpty(user.SamAccountName))
                            {
                                newItem = user.SamAccountName;
                            }
                        }                        
                    }                    
                    // Entries are kept in their original order and are not trimmed. An empty piece
                    // also survives, so "a;;b" gives three entries with an empty middle one. An
                    // address with no match, or whose account name is empty, stays as the address.
                    list.Add(newItem);
                }
            }
            return list.ToArray();
        }
    }
}
