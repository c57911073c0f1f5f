/*
 * Holds one workflow activity and its settings, set either directly or by parseBody, which reads
 * "name:value" lines from the raw text into the matching members. Activities form a tree through
 * Children, and GetAttributes walks that tree to collect every attribute name set or cleared
 * anywhere in it. AddTo, AddCc and AddBcc merge semicolon-separated recipient strings into users,
 * cc and bcc without duplicates. WorkflowActor reads ActivityType, guid, the condition fields and
 * nextState, and passes the whole model to the child actors that carry out each activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow
{
    public class WorkflowProcessModel
    {
        /// <summary>
        /// These lists are created empty in the constructor, so callers can add to them without a
        /// null check.
        /// </summary>
        public List<string> users;
        public List<string> cc;
        public List<string> bcc;
        public List<string> rules;
        public string visibleTitle { get; set; }

        public string guid { get; set; }

        public string waitUntil { get; set; }
        public string subject;
        public string from;
        public string title { get; set; }
        public string approve { get; set; }
        public string reject { get; set; }
        public string condition { get; set; }
        public string permission { get; set; }
        public string endCondition { get; set; }
        public string continueCondition { get; set; }
        public string setAttribute { get; set; }
        public string clearAttribute { get; set; }
        public string attribute { get; set; }
        public string value { get; set; }

        /// <summary>
        /// parseBody never sets ActivityType; WorkflowActor compares it against exact lowercase
        /// names such as "task" or "update".
        /// </summary>
        public string ActivityType;

        /// <summary>
        ///     Escalate to user if the process is not completed withing a set.
        ///     Used by task activity types.
        /// </summary>
        public string escalate { get; set; }

        public string key { get; set; }

        public string escalateTo { get; set; }

        /// <summary>
        ///     Navigate to this page when activity is executed.
        ///     Used by task activity types.
        /// </summary>
        public string childPage { get; set; }

        /// <summary>
        /// nextState holds a raw number that OnTaskCompletedCommand casts to TicketStatusEnum when
        /// it is greater than 0.
        /// </summary>
        public int nextState { get; set; }

        /// <summary>
        /// Require validation of the body html content when the workflow is checked in.
        /// </summary>
        public bool RequireValidation { get; set; }

        /// <summary>
        /// Every list starts empty rather than null, and RequireValidation starts true, so text
        /// without a requireValidation line still requires validation.
        /// </summary>
        public WorkflowProcessModel()
        {
            users = new List<string>();
            cc = new List<string>();
            bcc = new List<string>();
            rules = new List<string>();

            // Init chid items
            Children = new List<WorkflowProcessModel>();

            // Init links
            Links = new List<string>();

            // Init attachements
            Attachments = new List<string>();

            FirstChild = null;
            InsideChain = false;

            nextState = 0;

            RequireValidation = true;
        }

        /// <summary>
        /// Path to parent element - iterate to get full path.
        /// We use this for events like OnApprove and OnReject in approval workflow tasks.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// This flag is true when the task is nested inside a chain, condition or switch
        /// </summary>
        public bool InsideChain { get; set; }

        /// <summary>
        /// Chain index - when nested elements are inside a chain.
        /// </summary>
        public int ChainIndex { get; set; }

        /// <summary>
        /// Event name - used by Parent references.
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// Reference to all attached links.
        /// </summary>
        public List<string> Links { get; set; }

        /// <summary>
        /// Reference to all attachments.
        /// </summary>
        public List<string> Attachments { get; set; }

        public string rowBody { get; set; }

        public string body { get; set; }
        public string type { get; set; }

        /// <summary>
        ///     Child items of current activity.
        /// </summary>
        public List<WorkflowProcessModel> Children { get; set; }

        /// <summary>
        ///     GUID of first nested element.
        /// </summary>
        public string FirstChild { get; set; }

        /// <summary>
        ///     The workflow state to be mapped from.
        /// </summary>
        public string workflowState { get; set; }

        /// <summary>
        /// rowBody has just been checked as non-empty, so parseBody returns true here. Validity
        /// therefore comes down to the two non-empty checks, and the call only fills the parsed
        /// fields as a side effect.
        /// </summary>
        private bool isValid()
        {
            if (string.IsNullOrEmpty(this.title))
                return false;

            if (string.IsNullOrEmpty(this.rowBody))
                return false;

            return this.parseBody();
        }

        // Gather attributes names set by workflow activities
        public string[] GetAttributes()
        {
            // Collects depth-first, children before the activity itself, then Distinct drops
            // repeats. Example: a child and its parent that both set "status" yield one entry.
            var list = new List<string>();
            GetAttributes(list);
            return list.Distinct().ToArray<string>();
        }

        public void GetAttributes(List<string> list)
        {
            // A null Children is tolerated because the public setter can replace the list the
            // constructor created.
            if (Children != null)
            {
                foreach (var activity in Children)
                {
                    activity.GetAttributes(list);
                }
            }

            // Also consider the activity itsef..
            if (!string.IsNullOrEmpty(this.setAttribute))
            {
                // Null or empty names are never collected.
                list.Add(this.setAttribute);
            }

            if (!string.IsNullOrEmpty(this.clearAttribute))
            {
                list.Add(this.clearAttribute);
            }
        }


        /// <summary>
        /// Splits on ';', trims each piece and adds it only if it is not already present. Example:
        /// "a; b;a; " adds "a", "b" and one empty string, because the trailing blank piece trims to
        /// "" and is kept once.
        /// </summary>
        public void AddTo(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                var elements = str.Split(';');
                foreach (var loginId in elements)
                {
                    var uid = loginId.Trim();
                    if (!users.Contains(uid))
                    {
                        users.Add(uid);
                    }
                }
            }
        }

        /// <summary>
        /// Same merge as AddTo, applied to the cc list.
        /// </summary>
        public void AddCc(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                var elements = str.Split(';');
                foreach (var loginId in elements)
                {
                    var uid = loginId.Trim();
                    if (!cc.Contains(uid))
                    {
                        cc.Add(uid);
                    }
                }
            }
        }

        /// <summary>
        /// Same merge as AddTo, applied to the bcc list.
        /// </summary>
        public void AddBcc(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                var elements = str.Split(';');
                foreach (var loginId in elements)
                {
                    var uid = loginId.Trim();
                    if (!bcc.Contains(uid))
                    {
                        bcc.Add(uid);
                    }
                }
            }
        }


        /// <summary>
        ///     This method gets the meta data from the email body - things like to, cc, bcc and built-in rules.
        /// </summary>
        /// <returns></returns>
        public bool parseBody()
        {
            // A non-empty body means parsing already ran or body was set directly. The raw text is
            // then not read again and the other fields keep their values.
            if (!string.IsNullOrEmpty(this.body))
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.rowBody))
                return false;
            // Get text elements
            string txtsrc;

            // Luk ut alle <P> og </P>
            txtsrc = this.rowBody;
            // Paragraph and line-break tags are removed rather than turned into newlines, so only
            // real "\n" characters separate settings. "\r" is dropped so "\r\n" line ends split
            // cleanly.
            txtsrc = txtsrc.Replace("floff", "");
            txtsrc = txtsrc.Replace("<br/>", "");
            txtsrc = txtsrc.Replace("<br />", "");
            txtsrc = txtsrc.Replace("</p>", "");
            txtsrc = txtsrc.Replace("<p>", "");
            txtsrc = txtsrc.Replace("\r", "");
            txtsrc = txtsrc.Replace("&nbsp;", " ");
            // Two passes of replacing double spaces collapse runs of up to four spaces to one.
            // Five spaces become three after the first pass and two after the second.
            txtsrc = txtsrc.Replace("  ", " ");
            txtsrc = txtsrc.Replace("  ", " ");

            // Each line is tested against every prefix. Prefixes are case-sensitive, except for
            // the two spellings accepted for assignedTo and mailTo. A key must start at the very
            // beginning of the line.
            var pars = txtsrc.Split('\n');
            foreach (var par in pars)
            {
                if (par.StartsWith("assignedTo:") || par.StartsWith("assignedto:"))
                {
                    // assignedTo appends without a duplicate check, while mailTo below skips names
                    // already in users. Neither trims the value, so "assignedTo: bob" stores "
                    // bob".
                    var loginId = par.Replace("assignedTo:", "").Replace("assignedto:", "");
                    users.Add(loginId);
                }

                // This prefix test has no colon, so any line starting with "attachment" matches;
                // occurrences of "attachment:" are removed from the stored link.
                if (par.StartsWith("attachment"))
                {
                    var link = par.Replace("attachment:", "");
                    Attachments.Add(link);
                }

                if (par.StartsWith("mailTo:") || par.StartsWith("mailto:"))
                {
                    var loginId = par.Replace("mailTo:", "").Replace("mailto:", "");
                    if (!users.Contains(loginId))
                    {
                        users.Add(loginId);
                    }
                }

                if (par.StartsWith("rule:"))
                {
                    var rule = par.Replace("rule:", "");
                    rules.Add(rule);
                }

                if (par.StartsWith("comment:"))
                {
                    var comment = par.Replace("comment:", "");
                }

                // Replace removes the key wherever it appears in the line, not only at the start.
                // When a key appears on several lines, the last one wins.
                if (par.StartsWith("subject:"))
                {
                    var subj = par.Replace("subject:", "");
                    subject = subj;
                }

                if (par.StartsWith("escalateTo:"))
                {
                    var s = par.Replace("escalateTo:", "");
                    escalateTo = s;
                }

                if (par.StartsWith("key:"))
                {
                    var s = par.Replace("key:", "");
                    key = s;
                }

                if (par.StartsWith("escalate:"))
                {
                    var s = par.Replace("escalate:", "");
                    escalate = s;
                }


                if (par.StartsWith("workflowState:"))
                {
                    var s = par.Replace("workflowState:", "");
                    workflowState = s;
                }

                if (par.StartsWith("nextState:"))
                {
                    var s = par.Replace("nextState:", "");
                    var ns = 0;

                    // Int32.TryParse allows surrounding whitespace, so "nextState: 2" gives 2. A
                    // value that is not a valid integer, such as "two", leaves nextState
                    // unchanged.
                    if (Int32.TryParse(s, out ns))
                    {
                        nextState = ns;
                    }
                }

                if (par.StartsWith("waitUntil:"))
                {
                    var s = par.Replace("waitUntil:", "");
                    waitUntil = s;
                }

                if (par.StartsWith("title:"))
                {
                    var s = par.Replace("title:", "");
                    title = s;
                }

                if (par.StartsWith("approve:"))
                {
                    var s = par.Replace("approve:", "");
                    approve = s;
                }

                if (par.StartsWith("reject:"))
                {
                    var s = par.Replace("reject:", "");
                    reject = s;
                }

                if (par.StartsWith("requireValidation:"))
                {
                    var s = par.Replace("requireValidation:", "");
                    // Only "true" or "false", in any letter case, changes RequireValidation. A
                    // space after the colon makes the value " false", which matches neither test,
                    // so the current setting is kept.
                    if (!string.IsNullOrEmpty(s) && s.ToLower().Equals("false"))
                    {
                        RequireValidation = false;
                    }
                    if (!string.IsNullOrEmpty(s) && s.ToLower().Equals("true"))
                    {
                        RequireValidation = true;
                    }
                }

                if (par.StartsWith("condition:"))
                {
                    var s = par.Replace("condition:", "");
                    condition = s;
                }

                if (par.StartsWith("permission:"))
                {
                    var s = par.Replace("permission:", "");
                    permission = s;
                }

                // endCondition and continueCondition are passed to the condition actor by
                // WorkflowActor for condition activities.
                if (par.StartsWith("endCondition:"))
                {
                    var s = par.Replace("endCondition:", "");
                    endCondition = s;
                }

                if (par.StartsWith("continueCondition:"))
                {
                    var s = par.Replace("continueCondition:", "");
                    continueCondition = s;
                }

                // attribute and value are what an update activity writes to the ticket;
                // UpdateTicketActor trims them and strips single quotes before use.
                if (par.StartsWith("attribute:"))
                {
                    var s = par.Replace("attribute:", "");
                    attribute = s;
                }

                if (par.StartsWith("value:"))
                {
                    var s = par.Replace("value:", "");
                    value = s;
                }

                // setAttribute and clearAttribute feed GetAttributes and are separate from the
                // attribute/value pair that update activities use.
                if (par.StartsWith("setAttribute:"))
                {
                    var s = par.Replace("setAttribute:", "");
                    setAttribute = s;
                }

                if (par.StartsWith("clearAttribute:"))
                {
                    var s = par.Replace("clearAttribute:", "");
                    clearAttribute = s;
                }

                if (par.StartsWith("eventName:"))
                {
                    var s = par.Replace("eventName:", "");
                    EventName = s;
                }


                // Extract content of activity from the row of HTML
                var bodyStart = txtsrc.IndexOf("body:");
                // The search covers the whole cleaned text, not the current line, and gives the
                // same result on every pass: everything after the first "body:", minus one leading
                // newline. Setting lines after it are both parsed and included in body. Example:
                // "title:x\nbody:\nHello" gives body "Hello".
                if (bodyStart >= 0)
                {
                    var bodyStr = txtsrc.Substring(bodyStart + 5);
                    if (bodyStr.StartsWith("\n"))
                        bodyStr = bodyStr.Substring(1);
                    body = bodyStr;
                }
            }
            // Reached whenever rowBody was non-empty, whatever it contained.
            return true;
        }
    }
}
