namespace IXNEVAN.SSP.Model.Requests
{
    /// <summary>
    /// The document part of a save request (JsonRequest.Document): what is saved, by whom, and the event that follows.
    /// </summary>
    public class DocumentInfoRequest
    {
        /// <summary>
        /// Id is object, so its runtime type depends on how the request was built.
        /// </summary>
        public object Id { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string WorkflowGuid { get; set; }

        public string Username { get; set; }

        public string EventType { get; set; }

        public string TaskId { get; set; }
    }
}
