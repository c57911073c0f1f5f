namespace IXNEVAN.SSP.Module.SelfService.Model.DataCookie
{
    /// <summary>
    /// The task a mail answers, read from its &lt;Task&gt;n&lt;/Task&gt; cookie.
    /// </summary>
    public class SimpleMailTaskCookie
    {
        public SimpleMailTaskCookie(string taskId)
        {
            // long.Parse throws on a null, empty, non-numeric or out-of-range value.
            TaskId = long.Parse(taskId);
        }

        public long TaskId { get; }
    }
}
