/*
 * Checks three pieces of the game's core on their own, without starting the game. These are
 * MessagesManager's delivery to listeners, StateMashine moving along a state's chained next state,
 * and PlayerGamesStats saving its counts to prefs and merging a cloud JSON copy.
 */
using System.Collections.Generic;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.Utils.StateMashine;
using GameManagment;
using Xunit;

namespace Tests
{
    public class CoreTests
    {
        private class Ping : IMessageParameter
        {
        }

        private class Listener : IMessageListener
        {
            public readonly List<IMessageParameter> Received = new List<IMessageParameter>();

            public void Listen() => MessagesManager.StartListening(this);

            public void OnMessage(IMessageParameter parameter) => Received.Add(parameter);

            public void StopListening() => MessagesManager.StopListening(this);
        }

        [Fact]
        public void MessagesReachEachListenerOnceUntilItStopsListening()
        {
            var listener = new Listener();
            var other = new Listener();
            listener.Listen();
            // Listening a second time must not double delivery: this listener ends with the first
            // ping once, and only that, since it stops before the second.
            listener.Listen();
            other.Listen();

            var ping = new Ping();
            MessagesManager.SendMessage(ping);
            listener.StopListening();
            MessagesManager.SendMessage(new Ping());
            other.StopListening();

            Assert.Equal(new[] { ping }, listener.Received);
            Assert.Equal(2, other.Received.Count);
        }

        [Fact]
        public void StateMachineExitsTheOldStateBeforeEnteringTheNextAndFollowsTheChain()
        {
            var log = new List<string>();
            var first = new InitState { OnEnter = () => log.Add("enter first"), OnExecute = () => log.Add("execute first"), OnExit = () => log.Add("exit first") };
            var second = new PlayingState { OnEnter = () => log.Add("enter second") };
            first.WithNextState(second);
            var machine = new StateMashine();

            machine.ChangeState(first);
            machine.Execute();
            // Finishing the state moves to the chained next one; the log asserts that first exits
            // before second enters.
            machine.FinishCurrentState();

            Assert.Same(second, machine.CurrentState);
            Assert.Same(first, machine.PreviousState);
            Assert.Equal(new[] { "enter first", "execute first", "exit first", "enter second" }, log);

            machine.SwitchToPreviousState();
            Assert.Same(first, machine.CurrentState);
            // Going back makes first current again, and by then it holds no next state.
            Assert.Null(first.NextState);
        }

        [Fact]
        public void GamesStatsAreSavedAndReadBackAndCloudCopiesNeverLowerThem()
        {
            // The stats are read back from prefs, so the test starts on a new prefs folder.
            Sandbox.NewPrefsFolder();
            var stats = new PlayerGamesStats();
            var reported = new List<int>();
            stats.onPveWinsChangedEvent += reported.Add;

            stats.PveWinsCount = 3;
            stats.PveGamesCount = 5;
            stats.PveGamesCount = 5;

            var reloaded = new PlayerGamesStats();
            Assert.Equal(3, reloaded.PveWinsCount);
            Assert.Equal(5, reloaded.PveGamesCount);
            Assert.Equal(new[] { 3 }, reported);

            // The cloud copy has fewer wins (1) and more games (9): wins stay 3, games rise to 9,
            // and a fresh instance reading 9 shows the higher value was saved too.
            reloaded.DeserializeJson("{\"pveWins\":1,\"pveGames\":9}");
            Assert.Equal(3, reloaded.PveWinsCount);
            Assert.Equal(9, new PlayerGamesStats().PveGamesCount);
        }
    }
}
