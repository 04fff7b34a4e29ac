/*
 * Tests AsyncStateMachine and its generic form with Probe states that add "+Name" on enter and
 * "-Name" on exit to one shared list. Assertions can then compare the exact order of exits, edge
 * actions and entries. Events are handled off the test thread, so each test first waits on the
 * target Probe's Entered signal and only then asserts. Edges are keyed by an event or by an
 * exception type, with an optional action and guard.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.Foundation.StateMachine.Generic;
using Xunit;

namespace DaltaFen.Tests.Foundation
{
    /// <summary>
    /// xunit builds a new instance per test, so each test starts with an empty trace.
    /// </summary>
    public class StateMachineTests
    {
        /// <summary>A caller's state: notes its enter and exit in a shared trace, and may fail on enter.</summary>
        public class Probe : IState
        {
            /// <summary>
            /// One list is shared by every Probe of a test. It is locked because the machine calls
            /// OnEnter and OnExit on its own thread.
            /// </summary>
            private readonly List<string> trace;
            public readonly string Name;
            /// <summary>
            /// It is set before FailOnEnter is thrown, so a test can wait even on a state whose
            /// entry fails.
            /// </summary>
            public readonly ManualResetEventSlim Entered = new ManualResetEventSlim();
            public Exception FailOnEnter;

            public Probe(string name, List<string> trace)
            {
                Name = name;
                this.trace = trace;
            }

            public void OnEnter()
            {
                lock (trace) trace.Add("+" + Name);
                Entered.Set();
                // It throws after recording and signalling, so a failing state still shows "+Name"
                // in the trace.
                if (FailOnEnter != null) throw FailOnEnter;
            }

            public void OnExit()
            {
                lock (trace) trace.Add("-" + Name);
            }
        }

        private readonly List<string> trace = new List<string>();
        /// <summary>
        /// Edges are built with separate BaseEvent("Go") instances while this one is cast, so the
        /// tests expect two events with the same name to match.
        /// </summary>
        private static readonly BaseEvent Go = new BaseEvent("Go");

        private StateDescription State(string name)
        {
            return new StateDescription(name, new Probe(name, trace));
        }

        private static void WaitEntered(IStateDescription description)
        {
            // The 10-second limit turns a stuck machine into a failed assertion instead of a hung
            // run.
            Assert.True(((Probe)description.State).Entered.Wait(10000), description.Name + " not entered");
        }

        [Fact]
        public void Machine_moves_on_an_event_and_on_an_exception_edge()
        {
            StateDescription idle = State("Idle"), busy = State("Busy"), failed = State("Failed");
            ((Probe)busy.State).FailOnEnter = new TimeoutException();
            idle.AddEdge(busy, new BaseEvent("Go"), () => { lock (trace) trace.Add("go"); });
            // An exception thrown from Busy's OnEnter is routed through this edge.
            busy.AddEdge(failed, typeof(TimeoutException));
            var machine = new AsyncStateMachine();
            machine.SetInitialState(idle);

            // Start is what enters the initial state. Tests that never call Start have no "+Idle"
            // in their trace.
            machine.Start();
            WaitEntered(idle);
            machine.CastEvent(Go);
            WaitEntered(failed);

            Assert.Same(failed, machine.CurrentStateDescription);
            // The action "go" runs between Idle's exit and Busy's entry. Busy's OnExit still runs
            // after its OnEnter threw, and only then is Failed entered.
            Assert.Equal(new[] { "+Idle", "-Idle", "go", "+Busy", "-Busy", "+Failed" }, trace);
        }

        [Fact]
        public void Generic_machine_moves_on_an_event()
        {
            // The generic machine is typed on Probe, so CurrentState on 183 is the Probe itself
            // and its Name can be read directly.
            var idle = Description.For(new Probe("Idle", trace));
            var busy = Description.For(new Probe("Busy", trace));
            idle.AddEdge(busy, Go);
            var machine = new GenericAsyncStateMachine<Probe>("generic");
            machine.SetInitialState(idle);

            machine.Start();
            WaitEntered(idle);
            machine.CastEvent(new BaseEvent("Go"));
            WaitEntered(busy);

            Assert.Equal("Busy", machine.CurrentState.Name);
        }

        // A chain of 100 states: an event handled out of turn finds no edge and is dropped.
        [Fact]
        public void Events_are_handled_in_the_order_they_are_cast()
        {
            // Event Ei leads only from S(i-1) to Si, so each event fits exactly one state.
            var states = new StateDescription[100];
            for (int i = 0; i < states.Length; i++)
            {
                states[i] = State("S" + i);
                if (i > 0) states[i - 1].AddEdge(states[i], new BaseEvent("E" + i));
            }
            var machine = new AsyncStateMachine();
            machine.SetInitialState(states[0]);

            // All 99 events are cast at once, without Start and without waiting. If any one were
            // handled out of turn it would be dropped, S99 would never be entered, and the wait
            // below would fail.
            for (int i = 1; i < states.Length; i++) machine.CastEvent(new BaseEvent("E" + i));

            WaitEntered(states[states.Length - 1]);
        }

        [Theory]
        [InlineData(true, false, "A")]
        [InlineData(false, true, "B")]
        [InlineData(false, false, "Idle")]      // no edge passes: the event is dropped
        [InlineData(true, true, "Misconfigured")]   // two edges pass: an ApplicationException
        public void Guards_choose_the_edge(bool toA, bool toB, string expected)
        {
            StateDescription idle = State("Idle");
            var guarded = new ManualResetEventSlim();
            // The action is null and the guard returns the row's toA.
            idle.AddEdge(State("A"), Go, null, () => toA);
            // The guard signals when it runs. Because the row (true, false) also waits for it, the
            // test relies on B's guard being evaluated even after A's guard has passed.
            idle.AddEdge(State("B"), Go, null, () => { guarded.Set(); return toB; });
            // This exception edge is how the test sees the failure raised when both guards pass:
            // the machine ends in Misconfigured.
            idle.AddEdge(State("Misconfigured"), typeof(ApplicationException));
            var machine = new AsyncStateMachine();
            machine.SetInitialState(idle);

            machine.CastEvent(Go);

            // The guard signals from inside the handler, so the transition may still be running
            // when this returns.
            Assert.True(guarded.Wait(10000));
            Assert.Equal(expected, machine.CurrentStateDescription.Name);    // waits for the handler to finish
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void An_exception_with_no_edge_moves_to_the_exception_state(bool describedAsExceptionState)
        {
            // Busy throws InvalidOperationException, and no edge handles that type, so the machine
            // must use its exception state.
            StateDescription idle = State("Idle"), busy = State("Busy"), error = State("Error");
            ((Probe)busy.State).FailOnEnter = new InvalidOperationException();
            idle.AddEdge(busy, Go);
            var machine = new AsyncStateMachine();
            machine.SetInitialState(idle);
            // It covers both ways of setting that state: a plain description, or an
            // ExceptionStateDescription with a default state.
            if (describedAsExceptionState)
            {
                var exceptionState = new ExceptionStateDescription();
                exceptionState.SetDefaultExceptionState(error);
                machine.SetOnExceptionState(exceptionState);
            }
            else
            {
                machine.SetOnExceptionState(error);
            }

            machine.CastEvent(Go);
            WaitEntered(error);

            // There is no "+Idle" because Start is never called. Busy is exited after its failed
            // entry, and then Error is entered.
            Assert.Equal(new[] { "-Idle", "+Busy", "-Busy", "+Error" }, trace);
        }
    }
}
