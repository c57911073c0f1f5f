/*
 * Runs as an Akka actor that turns each CustomCodeCommand into a UserModelCmd and passes it to the
 * message-in/out service's CreateUser. The command's JSON payload is parsed dynamically. The
 * activity event name picks the branch and the Cmd code: 1 for an internal user, switched to 5
 * when the company id is in a fixed list, 4 for an external user, and 2 for ending a user. Manager
 * keys are reduced to the part after a backslash. Any exception is logged and swallowed, so the
 * actor keeps processing later messages.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Services.MsgInOut;
using IXNEVAN.SSP.Services.Commands.Custom;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;


namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Custom
{
    public class CustomCodeActor : ReceiveActor
    {
        public const string CONST_NAME = "CustomCodeActor";

        /// <summary>
        /// Receives every user command built by this actor.
        /// </summary>
        private readonly IMsgInOutService _msgInOutService = null;
        private readonly IActorFactoryService _actorFactoryService = null;

        public CustomCodeActor(IActorFactoryService actorFactoryService, IMsgInOutService msgInOutService)
        {
            _msgInOutService = msgInOutService;
            _actorFactoryService = actorFactoryService;

            // CustomCodeCommand is the only message type this actor registers a handler for.
            Receive<CustomCodeCommand>(cmd => OnCustomCodeCommand(cmd));
        }

        /// <summary>
        /// Returns the second backslash-separated segment of UserKey, so "CORP\jdoe" gives "jdoe"
        /// and "a\b\c" gives "b". A null manager, a null key or a key without a backslash gives "".
        /// </summary>
        private static string parseManager(dynamic manager)
        {
            if (manager == null)
                return "";

            if (manager.UserKey != null)
            {
                string userKey = manager.UserKey;
                string[] parts = userKey.Split('\\');
                if (parts.Length > 1)
                    return parts[1];
            }
            return "";
        }

        private void OnCustomCodeCommand(CustomCodeCommand cmd)
        {
            try
            {
                // Missing JSON properties read as null through the dynamic JObject. Invalid JSON
                // throws, and the catch below handles it, so no user is sent.
                dynamic userObject = JObject.Parse(cmd.Json);
                var user = new UserModelCmd();
               
                //Kontroll
                user.TicketId = (int)cmd.TaskId;
                // These defaults apply to every branch before the event-specific fields are set.
                user.StartDate = DateTime.Now.AddHours(-2);
                user.Role = "";
                user.ADGroups = "";
                user.UserName = "";
                user.ExternalEmail = "";
                user.EndAction = 0;
                user.IntStatus = 0;

                // Only a testMode of 0 runs in production; any other value gives false.
                user.ExecuteInProd = cmd.testMode == 0 ? true : false;

                //create internal
                if (cmd.Activity.EventName.Equals("MsgOutCreateInternalUser"))
                {
                    user.Cmd = 1;
                    user.FirstName = userObject.firstName;
                    user.LastName = userObject.lastName;
                    user.Title = userObject.titleStr;
                    user.Company = userObject.companyStr;
                    user.Location = userObject.locationStr;
                    user.Phone = "";
                    user.MobilePhone = userObject.mobilePhone;
                    user.Manager = parseManager(userObject.manager);
                    user.MainRole = "";
                    user.Role = userObject.roleStr;
                    user.EndDate = null;
                    user.CreateEmail = 1;
                    // The id is wrapped in commas before the search so that only whole entries
                    // match. For example, ",1," is not found even though "11" is in the list.
                    if (userObject.company != null)                     
                    {
                        string sooStartTest = userObject.company.ToString();
                        if (",9,11,12,13,14,22,23,24,26,27,".IndexOf("," + sooStartTest + ",") != -1)
                        {
                            //Create external user
                            user.Cmd = 5;
                            user.CreateEmail = 0;
                            // For a company in the list, the internal request becomes an external
                            // one: no mailbox, a managedBy value and the external title.
                            user.ManagedBy = parseManager(userObject.managedBy);
                            user.Title = userObject.externalTitle;
                            // The email is copied only when it is present and non-empty; otherwise
                            // ExternalEmail stays "".
                            if (userObject.email != null && !string.IsNullOrEmpty(userObject.email.ToString()))
                            {
                                user.ExternalEmail = userObject.email;
                            }
                        }
                    }

                    _msgInOutService.CreateUser(user);
                }

                //create external
                if (cmd.Activity.EventName.Equals("MsgOutCreateExternalUser"))
                {
                    user.Cmd = 4;
                    user.FirstName = userObject.firstName;
                    user.LastName = userObject.lastName;
                    user.Title = userObject.titleStr;
                    if (userObject.companyStr != null && !string.IsNullOrEmpty(userObject.companyStr.ToString()))
                    {
                        user.Company = userObject.companyStr;
                    }
                    // externalCompany is checked after companyStr, so it wins when both are
                    // non-empty. If neither is set, Company keeps whatever UserModelCmd started
                    // with.
                    if (userObject.externalCompany != null && !string.IsNullOrEmpty(userObject.externalCompany.ToString()))
                    {
                        user.Company = userObject.externalCompany;
                    }
                    if (userObject.email != null && !string.IsNullOrEmpty(userObject.email.ToString()))
                    {
                        user.ExternalEmail = userObject.email;
                    }
                    user.Location = userObject.locationStr;
                    user.Title = "";
                    user.Location = "";
                    user.Phone = "";
                    user.MobilePhone = userObject.mobilePhone;
                    user.Manager = parseManager(userObject.manager);
                    user.ManagedBy = parseManager(userObject.managedBy);
                    user.MainRole = "";
                    user.Role = "";
                    user.EndDate = null;
                    user.CreateEmail = 0;
                    _msgInOutService.CreateUser(user);
                }


                //end user
                if (cmd.Activity.EventName.Equals("MsgOutEndUser"))
                {
                    user.Cmd = 2;
                    user.FirstName = "";
                    user.LastName = "";
                    user.Title = "";
                    user.Company = "";
                    user.Location = "";
                    user.Phone = "";
                    user.MobilePhone = "";
                    user.Manager = "";
                    user.ManagedBy = "";

                    if (userObject.endDate != null)
                    {
                        // endDate must match yyyy-MM-dd exactly. Any other format throws a
                        // FormatException and the user is not sent. A missing endDate leaves
                        // EndDate unset.
                        user.EndDate = DateTime.ParseExact(userObject.endDate.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                    }

                    // This overrides the default start date set above.
                    user.StartDate = null;
                    user.UserName = userObject.usernameKey;
                    user.CreateEmail = 0;
                    _msgInOutService.CreateUser(user);
                     
                }
            }
            catch (Exception ex)
            {
                // Because the exception is caught here, the supervisor never sees it and the
                // failed message is simply dropped after logging.
                Logger.Error(Self.Path.Name + ": Unhandled exception in CustomCodeActor Handle", ex);
            }
        }

        protected override void PreStart()
        {



        }

    }
}
