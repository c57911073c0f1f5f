/*
 * Persisted workflow task tied to a ticket through TickeId, carrying a title, assignees, dates,
 * status, type, workflow state and result. Rules holds a JSON array of strings as a single string;
 * SetRulesFromList writes it and RulesAsArray reads it back, and both use JavaScriptSerializer.
 */
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    public class Task : BaseDomainEntity
    {
		public string EventName { get; set; }

		public long TickeId { get; set; }

        public string Title { get; set; }

        public string TaskKey { get; set; }
        public string Description { get; set; }

        public string AssignedTo { get; set; }
        public string[] AssignedToArray { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }

        public TaskStatusEnum Status { get; set; }

        public TaskTypeEnum TaskType { get; set; }

        public string WorkflowState { get; set; }

        public bool? RequireValidation { get; set; }

        public string Result { get; set; }

		public string Approve { get; set; }
		public string Reject { get; set; }

        public string Rules { get; set; }
        /// <summary>
        /// Returns null when Rules is null or empty, but a stored "[]" gives an empty array, so
        /// callers must handle both cases.
        /// </summary>
        public string[] RulesAsArray()
        {
            if (!string.IsNullOrEmpty(Rules))
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                var deserialized = serializer.Deserialize<string[]>(Rules);
                return deserialized;
            }
            else
            {
                return null;
            }
        }
		public void SetRulesFromList(List<string> rules)
		{
			// A null list leaves Rules unchanged rather than clearing it; a list holding "a" and
			// "b" becomes the string ["a","b"].
			if (rules != null)
			{
				JavaScriptSerializer serializer = new JavaScriptSerializer();
				Rules = serializer.Serialize(rules.ToArray());
			}
		}
	}
}
