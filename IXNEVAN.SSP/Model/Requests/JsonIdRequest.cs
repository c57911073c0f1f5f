/*
 * Plain request payload classes that carry a username with an id, search text, replay identifiers
 * or agent, entity and document strings. None of them validates its values.
 */
using System;

namespace IXNEVAN.SSP.Model.Requests
{
    public class JsonUserInfoRequest
    {
        public string Username { get; set; }
        /// <summary>
        /// This is an int rather than a bool, and it stays 0 when a payload leaves it unset.
        /// </summary>
        public int testMode { get; set; }
    }
    public class JsonIdRequest
    {
        public string Username { get; set; }
        public long id { get; set; }
    }
    public class EntityIdRequest
    {
        public string Username { get; set; }
        /// <summary>
        /// Unlike JsonIdRequest.id, this Id is a string.
        /// </summary>
        public string Id { get; set; }
        public string Type { get; set; }
    }
    public class EntitySearchRequest
    {
        public string str { get; set; }
        public string type { get; set; }
    }
    public class JsonReplayProcessRequest
    {
        public string Username { get; set; }
        public long ticketId { get; set; }
        public int logId { get; set; }
        public string processGuid { get; set; }
    }

    public class JsonRequest
	{
		public string Agent { get; set; }
		public string Username { get; set; }
        public string Entity { get; set; }
        public string Document { get; set; }
        public int testMode { get; set; }
    }
}
