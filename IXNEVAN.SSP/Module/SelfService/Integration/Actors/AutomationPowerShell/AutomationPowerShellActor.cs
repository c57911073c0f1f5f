/*
 * Runs a PowerShell script, chosen and parameterised by a template, inside an Akka actor.
 * HandleCmd renders the command's template against its JSON through the JavaScript service. It
 * then builds a two-line script: first a Set-Location to a script folder taken from the "dbhome"
 * app setting or a fixed default, then a call of the rendered text as a relative script path.
 * Error records from the run are gathered and logged. The sender gets "continue" once the run
 * ends, even when PowerShell reported errors, and gets "error" only when an exception escapes.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.AutomationPowerShell;
using IXNEVAN.SSP.Module.SelfService.Model.DataCookie;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Module.SelfService.Services.JavaScript;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Management.Automation;
using System.Security;
using System.Text;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.AutomationPowerShell
{
    public class AutomationPowerShellActor : ReceiveActor
    {
        public const string CONST_NAME = "AutomationPowerShellActor";

        /// <summary>
        /// Read once in the constructor and joined to "powershell" with no separator, so "d:/app/"
        /// yields "d:/app/powershell"; a value without a trailing slash runs the two names
        /// together.
        /// </summary>
        public string dbhome;

        private readonly ITicketService _ticketService;
        private readonly ITaskService _taskService;
        private readonly IJavaScriptService _javaScriptService;


        public AutomationPowerShellActor(IJavaScriptService javaScriptService, ITicketService ticketService, ITaskService taskService)
        {
            dbhome = ConfigurationManager.AppSettings["dbhome"];

            _javaScriptService = javaScriptService;
            _ticketService = ticketService;
            _taskService = taskService;

            // This is the only message type registered, so any other message reaching this actor
            // goes unhandled.
            Receive<PowerShellCommand>(cmd => HandleCmd(cmd));
        }


        private void HandleCmd(PowerShellCommand cmd)
        {
            try
            {
                // Used whenever the dbhome setting is missing or empty.
                string current_path = "d:/SelfService.PowerShell";

                if (!String.IsNullOrEmpty(dbhome))
                {
                    current_path = dbhome+"powershell";
                }
                Logger.Info(Self.Path.Name + ": PowerShell json:" + cmd.Json);
                Logger.Info(Self.Path.Name + ": PowerShell PowerShellCmd:" + cmd.PowerShellCmd);

                string script = _javaScriptService.ExecuteTemplate(cmd.Json, cmd.PowerShellCmd, null);
                // A null render ends handling here without any reply, so the sender gets neither
                // "continue" nor "error".
                if (script == null)
                {
                    return;
                }
                Logger.Info(Self.Path.Name + ": PowerShell dynamic script:" + script);

                StringBuilder allscript=new StringBuilder();

                allscript.Append("Set-Location ");
                allscript.Append(current_path);
                allscript.Append("\r\n");
                // Prefixing ".\" makes PowerShell run the rendered text as a file in the folder
                // just set, so a rendered "Run.ps1 -Id 5" becomes ".\Run.ps1 -Id 5".
                allscript.Append(@".\");
                allscript.Append(script.Trim());
                allscript.Append("\r\n");

                Logger.Info(Self.Path.Name+": PowerShell script executed:" + allscript);
                using (PowerShell PowerShellInstance = PowerShell.Create()) 
                {
                    Logger.Info(Self.Path.Name + ": Calling PowerShell");

                    // The script text is passed through code page 1252 and back, so any character
                    // with no 1252 mapping is replaced before PowerShell sees it.
                    byte[] arr_bytes = Encoding.Convert(Encoding.Unicode, Encoding.GetEncoding(1252), Encoding.Unicode.GetBytes(allscript.ToString()));
                    string converted_txt = Encoding.GetEncoding(1252).GetString(arr_bytes);

                    PowerShellInstance.AddScript(converted_txt);
                    // Invoke blocks this actor until the script finishes. Non-terminating errors
                    // are collected in Streams.Error instead of being thrown.
                    Collection<PSObject> list = PowerShellInstance.Invoke();

                    StringBuilder sb = new StringBuilder();

                    // Each record adds its details' recommended action and message when present,
                    // then the record text and the script stack trace. The result is only logged
                    // and does not change the reply.
                    if (PowerShellInstance.Streams.Error.Count > 0)
                    {
                        
                        foreach (ErrorRecord err in PowerShellInstance.Streams.Error)
                        {
                            if (err != null)
                            {
                                if (err.ErrorDetails != null)
                                {
                                    sb.AppendLine(err.ErrorDetails.RecommendedAction);
                                    sb.AppendLine(err.ErrorDetails.Message);
                                }
                                sb.AppendLine(err.ToString());
                                sb.AppendLine(err.ScriptStackTrace);

                            }
                        }


                        Logger.Info(Self.Path.Name + ": Error in PowerShell: \r\n" + sb.ToString());
                    }



                    Logger.Info(Self.Path.Name + ": PowerShell done");
                };

                // Sent after every completed run, whether or not the error stream had records.
                Sender.Tell("continue", Self);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in AutomationPowerShellActor Handle", ex);
                // Reached when rendering or a terminating PowerShell failure throws.
                Sender.Tell("error", Self);
            }
        }
    }

}
