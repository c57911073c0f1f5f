/*
 * Contract for a component handed the actor factory to run after startup, exposing an integer
 * Order.
 */
namespace IXNEVAN.SSP.Common.Interfaces
{
    public interface IActorInitializer
    {
        void RunAfterStartup(IActorFactoryService actorFactoryService);
        int Order { get; }
    }
}
