/*
 * Holds a text parsing helper that takes a string and a new employee model. As shown, the model is
 * never read and the text comes back exactly as passed in.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using IXNEVAN.SSP.Module.SelfService.Integration.Model.Order;
using IXNEVAN.SSP.Module.SelfService.Integration.Model.Script;
using IXNEVAN.SSP.Module.SelfService.Model;
using IXNEVAN.SSP.Module.SelfService.Services.Account;
using IXNEVAN.SSP.Module.SelfService.Services.Customer;
using IXNEVAN.SSP.Module.SelfService.Services.Employee;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Services.User;
using IXNEVAN.SSP.Module.SelfService.Services.WorkOrder;
using IXNEVAN.SSP.Module.SelfService.Services.WorkTask;
using System.Security.Policy;

namespace IXNEVAN.SSP.Akka.Common.Helpers
{
    public static class TextParserHelper
    {
        /// <summary>
        /// Returns s itself, so a null input gives null and no placeholder in the text is replaced.
        /// </summary>
        public static string Parse(string s, NewEmployeeModel model)
        {
            return s;
        }
    }


}
