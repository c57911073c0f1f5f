/*
 * Element type of the list that ListDelayedTasks returns; it declares no members.
 */
using IXNEVAN.SSP.Model;

namespace IXNEVAN.SSP.Module.SelfService.Services.DelayedTasks
{
    public class DelayedTaskModel
    {
       
    }
}
