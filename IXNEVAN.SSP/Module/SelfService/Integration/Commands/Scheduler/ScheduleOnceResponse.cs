/*
 * Reply carrying a success flag and a string Cid, both set through the constructor.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class ScheduleOnceResponse
    {
        public ScheduleOnceResponse(bool success, string cid)
        {
            Success = success;
            Cid = cid;
        }
        public bool Success { get; set; }
        public string Cid { get; set; }
    }
}
