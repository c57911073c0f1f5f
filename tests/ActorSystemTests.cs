using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    [Collection("program")]
    public class ActorSystemTests
    {
        private readonly HttpClient _client;

        public ActorSystemTests(ProgramFixture program)
        {
            _client = program.Client;
        }

        [Fact]
        public async Task EveryRootActorAnswers()
        {
            // Every public static property of ActorSystemRefs is taken to hold an IActorRef, so a
            // property of another type makes this cast throw.
            var refs = typeof(ActorSystemRefs).GetProperties().Select(p => (IActorRef)p.GetValue(null)).ToList();
            // The scheduler actors are not in ActorSystemRefs, so they are looked up under /user
            // in the system of the first ref. This needs at least one ref, and refs[0] must be a
            // local ActorRefWithCell.
            var selections = new[] { "ActorScheduler_IMAPActor", "ActorScheduler_WakeupSchedulerActor" }
                .Select(name => ((ActorRefWithCell)refs[0]).Underlying.System.ActorSelection("/user/" + name));

            foreach (var actor in refs)
            {
                // Identify is answered even where no actor lives; a null Subject means the path is
                // dead.
                var identity = await actor.Ask<ActorIdentity>(new Identify(actor.Path.Name), TimeSpan.FromSeconds(10));
                Assert.NotNull(identity.Subject);
            }
            foreach (var selection in selections)
            {
                var identity = await selection.Ask<ActorIdentity>(new Identify(null), TimeSpan.FromSeconds(10));
                Assert.NotNull(identity.Subject);
            }
        }

        [Fact]
        public async Task RunTest1LeavesTheTicketAndItsTasksReadable()
        {
            Assert.Equal("\"done\"", await _client.GetStringAsync("api/UserDetails/RunTest1/1"));

            // The ticket made by RunTest1 for u0009 is found by its title, then loaded by its id.
            var tickets = await ActorSystemRefs.TicketManager.Ask<QueryTicketResult>(new QueryTicketCmd(new[] { "u0009" }, null, 0), TimeSpan.FromSeconds(30));
            var ticket = tickets.QueryResult.Single(x => x.Title == "hejsan");
            var loaded = await ActorSystemRefs.TicketManager.Ask<LoadTicketResult>(new LoadTicketCmd(ticket.Id.Value), TimeSpan.FromSeconds(30));
            Assert.Equal("{\"a\":10}", loaded.Ticket.Json);

            var tasks = await ActorSystemRefs.TaskManager.Ask<QueryTaskResult>(new QueryTaskCmd(null, new[] { "u0009" }), TimeSpan.FromSeconds(30));
            Assert.Equal(2, tasks.QueryResult.Count(x => x.Description == "djjdhdjhd"));
            // Every task of u0009 must load, not only the two that RunTest1 just made.
            foreach (var task in tasks.QueryResult)
            {
                var loadedTask = await ActorSystemRefs.TaskManager.Ask<LoadTaskResult>(new LoadTaskCmd(task.Id.Value), TimeSpan.FromSeconds(30));
                Assert.Equal(LoadTaskResult.StatusEnum.OK, loadedTask.Status);
            }
        }

        [Fact]
        public void EntitiesWithoutAnIdAreEqualOnlyToThemselves()
        {
            // Without an Id, two tasks are different even when all their fields match. With the
            // same Id, == holds.
            var first = new Module.SelfService.Model.Domain.Task();
            Assert.True(first != new Module.SelfService.Model.Domain.Task());
            Assert.True(new Module.SelfService.Model.Domain.Task { Id = 7 } == new Module.SelfService.Model.Domain.Task { Id = 7 });
        }
    }
}
