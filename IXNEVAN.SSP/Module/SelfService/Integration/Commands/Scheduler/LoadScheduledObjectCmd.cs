/*
 * Asks ScheduleObjectActor for the stored schedules of one object; type and id are joined as
 * type_id to find the stored file.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.Scheduler
{
    public class LoadScheduledObjectCmd
    {
        public LoadScheduledObjectCmd(string objectType, string objectId)
        {

            ObjectId = objectId;
            ObjectType = objectType;
        }

        public string ObjectType { get; set; }

        public string ObjectId { get; set; }

    }
}
