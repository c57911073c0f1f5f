/*
 * Carries a user's name, email and title, plus a list of user strings.
 */
using System.Collections.Generic;

namespace IXNEVAN.SSP.Model.Models
{
    public class SharePointHeadersModel
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string Title { get; set; }

        public List<string> Users { get; set; }
    }
}
