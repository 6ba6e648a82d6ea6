/*
 * Runs the mod's chat self-test command for the test user while a second thread keeps the world
 * ticking. It then checks the user's messages for a pass line for each of the four named tests,
 * and checks that the final message is the completion line.
 */
using System.Linq;
using System.Threading;
using Eco.Core.IoC;
using Eco.Gameplay.Objects;
using Xunit;

namespace ItemSystem.Tests
{
    /// <summary>The chat command runs the mod's own self-tests while the world ticks.</summary>
    public class SelfTests : World
    {
        [Fact]
        public void ChatCommandPassesAllFourSelfTests()
        {
            bool ticking = true;
            // The world only advances when ticked, so this thread ticks it every 50 ms while the
            // self-tests run on the test thread. The volatile flag and the Join in finally stop
            // the thread even if the command throws, so no ticking outlives this test in the
            // shared world.
            var ticker = new Thread(() => { while (Volatile.Read(ref ticking)) { ServiceHolder<IWorldObjectManager>.Obj.Tick(); Thread.Sleep(50); } });
            ticker.Start();
            try { ItemSystemCore.ItemSystemTests(User); }
            finally { Volatile.Write(ref ticking, false); ticker.Join(); }

            var told = User.Messages.Select(message => message.ToString()).ToList();
            foreach (var test in new[] { "twoCoreTest", "powerProviderTest1", "itemAccessTest1", "itemTransferTest1" })
                Assert.Contains("Passed Test for " + test + "!", told);
            // Checking only Contains would also pass if a failure message came after the passes,
            // so the last message is checked on its own.
            Assert.Equal("Unit tests completed without issues", told.Last());
        }
    }
}
