/*
 * Checks EventManager's delivery rules and AbstractController's Instance with small private types.
 * The event tests subscribe handlers, fire events and record each call in a list, then compare the
 * whole list, so every assertion covers both which handlers ran and in what order. Each event test
 * also unsubscribes everything it subscribed, leaving the shared bus as it found it. The
 * controller test registers two scenes with EngineHost and loads them in turn to see which Probe
 * Instance returns.
 */
using System;
using System.Collections.Generic;
using FS.Controllers;
using FS.Events;
using UnityEngine;
using Xunit;

namespace MatchThree.Tests
{
    /// <summary>
    /// The studio framework's rules that every job rests on: the event bus and the controller
    /// singletons.
    /// </summary>
    public class FrameworkTests : RulesTestBase
    {
        /// <summary>
        /// Value tells the deliveries of one run apart in the recorded list.
        /// </summary>
        private class Ping : FS.Events.Event
        {
            public int Value;
        }

        private class Pong : FS.Events.Event
        {
        }

        private class Probe : AbstractController<Probe>
        {
        }

        [Fact]
        public void HandlersGetTheirOwnEventTypeUntilUnsubscribed()
        {
            var got = new List<string>();
            Action<Ping> first = e => got.Add("first " + e.Value);
            Action<Ping> second = e => got.Add("second " + e.Value);
            Action<Pong> pong = e => got.Add("pong");
            EventManager.Subscribe(first);
            EventManager.Subscribe(second);
            EventManager.Subscribe(pong);
            // Subscribing null, like unsubscribing first twice and unsubscribing null below, must
            // not throw or change who receives Ping.
            EventManager.Subscribe<Ping>(null);

            EventManager.FireEvent(new Ping { Value = 1 });
            EventManager.Unsubscribe(first);
            EventManager.Unsubscribe(first);
            EventManager.Unsubscribe<Ping>(null);
            EventManager.FireEvent(new Ping { Value = 2 });
            EventManager.Unsubscribe(second);
            EventManager.Unsubscribe(pong);
            EventManager.FireEvent(new Ping { Value = 3 });

            // Ping 1 reaches both handlers in subscription order, Ping 2 only second, Ping 3
            // nobody; no Pong is fired, so pong never runs.
            Assert.Equal(new[] { "first 1", "second 1", "second 2" }, got);
        }

        /// <summary>
        /// An event fired by a handler is delivered before the outer dispatch goes on; changes a
        /// handler makes to the subscriptions count from the next event.
        /// </summary>
        [Fact]
        public void HandlersMayFireAndResubscribeWhileAnEventIsDelivered()
        {
            var got = new List<string>();
            Action<Ping> late = e => got.Add("late");
            Action<Ping> after = e => got.Add("after");
            Action<Pong> pong = e => got.Add("pong");
            // Declared null first so the lambda can unsubscribe itself by name.
            Action<Ping> outer = null;
            outer = e =>
            {
                got.Add("ping");
                EventManager.FireEvent(new Pong());
                EventManager.Unsubscribe(outer);
                EventManager.Subscribe(late);
            };
            EventManager.Subscribe(outer);
            EventManager.Subscribe(after);
            EventManager.Subscribe(pong);

            EventManager.FireEvent(new Ping());
            EventManager.FireEvent(new Ping());
            EventManager.Unsubscribe(after);
            EventManager.Unsubscribe(late);
            EventManager.Unsubscribe(pong);

            // First Ping: outer records ping, its Pong is handled at once, then outer leaves and
            // late joins, yet after still gets this Ping and late does not. Second Ping: only
            // after and late remain.
            Assert.Equal(new[] { "ping", "pong", "after", "after", "late" }, got);
        }

        [Fact]
        public void InstanceIsTheFirstLiveControllerAndTheNextSceneReplacesADestroyedOne()
        {
            var made = new List<Probe>();
            // Every load of this scene makes two new Probes, so the second load adds made[2] and
            // made[3].
            EngineHost.RegisterScene("Probe", () =>
            {
                made.Add(new GameObject("first").AddComponent<Probe>());
                made.Add(new GameObject("second").AddComponent<Probe>());
            });
            EngineHost.RegisterScene("Empty", () => { });

            EngineHost.LoadScene("Probe");
            Assert.Same(made[0], Probe.Instance);

            EngineHost.LoadScene("Empty");
            // == rather than Assert.Null lets UnityEngine.Object's equality decide, under which a
            // destroyed component equals null.
            Assert.True(Probe.Instance == null);

            EngineHost.LoadScene("Probe");
            Assert.True(made[0] == null);
            // made[0] was destroyed with its scene, so Instance now gives the first Probe of the
            // new load.
            Assert.Same(made[2], Probe.Instance);
        }
    }
}
