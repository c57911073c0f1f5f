/*
 * Contract with one method that lists delayed tasks, returning them as a List of DelayedTaskModel
 * items.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autofac;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Module.SelfService.Services.Task;


namespace IXNEVAN.SSP.Module.SelfService.Services.DelayedTasks
{
    public interface IDelayedTasksService
    {
        List<DelayedTaskModel> ListDelayedTasks();
    }
}
