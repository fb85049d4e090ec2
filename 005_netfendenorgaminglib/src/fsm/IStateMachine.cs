/*
 * Generic state machine keyed by state and event types. AddTransition maps a (from, event) pair to
 * a target state and an action with zero, one or two arguments, and the matching HandleEvent
 * overload supplies those arguments and returns the resulting state.
 */
using System;
using net.fendenor.gaminglib.fsm;

namespace net.fendenor.gaminglib.fsm {
    public interface IStateMachine<TState, TEvent> {
        TState State { get; set; }
        event Action<TState> OnStateChange;
        void Initialize(TState initialState);
        void RollbackToPreviousState();
        void AddTransition(TState from, TEvent evt, TState to, Action action);
        void AddTransition<TArg0>(TState from, TEvent evt, TState to, Action<TArg0> action);
        void AddTransition<TArg0, TArg1>(TState from, TEvent evt, TState to, Action <TArg0, TArg1> action);
        TState HandleEvent(TEvent evt);
        TState HandleEvent<TArg0>(TEvent evt, TArg0 arg0);
        TState HandleEvent<TArg0, TArg1>(TEvent evt, TArg0 arg0, TArg1 arg1);
    }
}
