/*
 * Maps (state, event) pairs to transitions and runs an optional callback when an event moves the
 * machine. The AddTransition overloads register each transition through NewTransition. Each files
 * its action either in the parameterless table or, wrapped to take an object array, in the table
 * with arguments. HandleEvent finds the transition for the current state, sets State (which
 * notifies OnStateChange) and then runs the matching action from the table its overload reads.
 * Initialize sets the starting state, which ToString also draws as the graph's entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.gaminglib.fsm
{
	public class FiniteStateMachine<TState, TEvent> :  IStateMachine<TState, TEvent>
	{
		/// <summary>
		/// Raised with the new state by Initialize, the State setter and RollbackToPreviousState;
		/// in HandleEvent it fires before the transition's action runs.
		/// </summary>
		public event Action<TState> OnStateChange;

		/// <summary>
		/// Optional: every use checks for null, so the machine runs silently when nothing is
		/// injected.
		/// </summary>
		[Inject]
		public IPeakLogger logger { get; set; }

		/// <summary>
		/// Holds one step of history. The State setter sets it, but Initialize and
		/// RollbackToPreviousState leave it alone. Before the first change it is default(TState),
		/// and a second rollback in a row leaves the state where the first put it.
		/// </summary>
		TState previousState;
		TState currentState;
		TState initialState;
		/// <summary>
		/// A second transition for the same state and event replaces the first and its action: the
		/// machine can outlive the scene whose mediators added them, and a reload adds them again.
		/// </summary>
		Dictionary<KeyValuePair<TState, TEvent>, Transition<TState, TEvent>> transitions
                = new Dictionary<KeyValuePair<TState, TEvent>, Transition<TState, TEvent>>();
		/// <summary>
		/// Keyed by the Transition instance itself. Transition does not override equality, so
		/// lookups work because FindTransition hands back the same object NewTransition stored. A
		/// null action may be stored here.
		/// </summary>
		Dictionary<Transition<TState, TEvent>, Action> actions
                = new Dictionary<Transition<TState, TEvent>, Action>();
		/// <summary>
		/// Holds actions registered with arguments, each wrapped to take an object array.
		/// HandleEvent without arguments never reads this table, and the argument overloads never
		/// read actions.
		/// </summary>
		Dictionary<Transition<TState, TEvent>, ActionWithParameters> actionsWithParameters 
                = new Dictionary<Transition<TState, TEvent>, ActionWithParameters>();

		public TState State
		{
			get { return currentState; }
			// Assigning State directly bypasses the transition table but still shifts
			// previousState and notifies listeners.
			set
			{
				previousState = currentState;
				currentState = value;
                NotifyOnStateChangeListener();
			}
		}

		public void Initialize(TState initialState)
		{
			currentState = initialState;
            this.initialState = initialState;
            NotifyOnStateChangeListener();
        }

		public void RollbackToPreviousState()
		{
			if (logger != null)
			{
				logger.I(string.Format("FSM : Rollback : {0} -> {1}", currentState, previousState));
			}

			currentState = previousState;
			NotifyOnStateChangeListener();
		}

		/// <summary>
		/// A null action is stored as a null entry, which HandleEvent treats as no action and logs.
		/// </summary>
		public void AddTransition(TState from, TEvent evt, TState to, Action action = null)
		{
			Transition<TState, TEvent> newTransition = NewTransition(@from, evt, to);
			actions.Add(newTransition, action);
		}

		//Tried pattern with args[]
		public void AddTransition<TArg0>(TState from, TEvent evt, TState to, Action<TArg0> action)
			{
			Transition<TState, TEvent> newTransition = NewTransition(from, evt, to);
			// The wrapper casts args[0] to TArg0, so handling the event with an argument of
			// another type throws InvalidCastException, after the state has already changed.
			actionsWithParameters.Add(newTransition, new ActionWithParameters((args) => action((TArg0)args[0]), typeof(TArg0)));
		}

		//Tried pattern with args[]
		public void AddTransition<TArg0, TArg1>(TState from, TEvent evt, TState to, Action<TArg0, TArg1> action)
		{
			Transition<TState, TEvent> newTransition = NewTransition(from, evt, to);
			// If the event is handled through the one-argument overload, args[1] throws
			// IndexOutOfRangeException; the state has already moved by then.
			actionsWithParameters.Add(newTransition, new ActionWithParameters((args) => action((TArg0)args[0], (TArg1)args[1]), typeof(TArg0), typeof(TArg1)));
		}

		public TState HandleEvent(TEvent evt)
		{
			// With no transition for this state and event the state stays put and is returned
			// unchanged; FindTransition has already logged an error.
			Transition<TState, TEvent> transition = FindTransition(State, evt);
			if (transition == null)
			{
				return State;
			}

			LogStateTransition(transition, evt);
			Action action = null;
			actions.TryGetValue(transition, out action);
			// State is set before the action runs, so the action and OnStateChange listeners both
			// see the new state. The returned value reflects any further change the action makes.
			State = transition.to;

			if (action != null)
			{
				action();
			}
			else if (logger != null)
			{
				logger.I(string.Format("FSM : Action not found : {0} -> {1} : [{2}]", State, transition.to, evt));
			}

			return State;
		}

		public TState HandleEvent<TArg0>(TEvent evt, TArg0 arg0)
		{
			return HandleEventInternal(evt, arg0);
		}

		public TState HandleEvent<TArg0, TArg1>(TEvent evt, TArg0 arg0, TArg1 arg1)
		{
			return HandleEventInternal(evt, arg0, arg1);
		}

		/// <summary>
		/// Shared by both argument overloads; the arguments arrive boxed in call order, e.g.
		/// HandleEvent(evt, 3, "x") gives {3, "x"}.
		/// </summary>
		TState HandleEventInternal(TEvent evt, params object[] args)
		{
			Transition<TState, TEvent> transition = FindTransition(State, evt);
			if (transition == null)
			{
				return State;
			}

			LogStateTransition(transition, evt, args);
			ActionWithParameters action = null;
			// A transition registered without arguments has its action only in actions, so on this
			// path it moves the state but runs nothing.
			actionsWithParameters.TryGetValue(transition, out action);
			State = transition.to;

			if (action != null)
			{
				action.underlyingAction(args);
			}

			return State;
		}

		Transition<TState, TEvent> FindTransition(TState state, TEvent evt)
		{
			// The key is the pair of values, so matching depends on the state and event themselves
			// rather than on any stored object.
			var key = new KeyValuePair<TState, TEvent>(state, evt);
			Transition<TState, TEvent> transition = null;
			transitions.TryGetValue(key, out transition);

			if (transition == null)
			{
				if (logger != null)
				{
					logger.E(string.Format("Transition not found for event {0} from state {1}", evt, this.State));
				}
			}

			return transition;
		}

		/// <summary>
		/// Both tables are cleared because the earlier action for this key may have been filed
		/// under either one.
		/// </summary>
		Transition<TState, TEvent> NewTransition(TState from, TEvent evt, TState to)
		{
			Transition<TState, TEvent> newTransition = new Transition<TState, TEvent>(from, evt, to);
			var key = new KeyValuePair<TState, TEvent>(from, evt);
			Transition<TState, TEvent> oldTransition;
			if (transitions.TryGetValue(key, out oldTransition))
			{
				actions.Remove(oldTransition);
				actionsWithParameters.Remove(oldTransition);
			}
			transitions[key] = newTransition;
			return newTransition;
		}

		/// <summary>
		/// args is null only on the parameterless path. E.g. args {3, "x"} from Idle to Run on Go
		/// logs "FSM : Idle -&gt; Run : [Go] args(3, x)", since State is still the old state when
		/// this runs.
		/// </summary>
		void LogStateTransition(Transition<TState, TEvent> transition, TEvent evt, object[] args = null)
		{
			if (logger != null)
			{
				if (args == null)
				{
					logger.I(string.Format("FSM : {0} -> {1} : [{2}]", State, transition.to, evt));
					return;
				}

				StringBuilder commaSeparatedArgs = new StringBuilder();
				for (int i = 0; i < args.Length; i++)
				{
					// A null argument is appended as empty text.
					commaSeparatedArgs.Append(args[i]);
					if (i < args.Length - 1)
					{
						commaSeparatedArgs.Append(", ");
					}
				}
				logger.I(string.Format("FSM : {0} -> {1} : [{2}] args({3})", State, transition.to, evt, commaSeparatedArgs.ToString()));
			}
		}

        void NotifyOnStateChangeListener()
        {
            if (OnStateChange != null)
            {
                OnStateChange(this.State);
            }
        }

        /// <summary>
        /// Renders the transition table as a Graphviz DOT digraph. The initial state is drawn as a
        /// double circle with an edge from the hidden point node qi, followed by one labelled edge
        /// per registered transition.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("digraph finite_state_machine {\nsize=\"20, 20\"\n");
            sb.Append("\n");
            sb.Append("node [shape = doublecircle]; " + initialState + ";\n");
            sb.Append("node [shape = point ]; qi\n\n");
            sb.Append("node [shape = circle];\n");
            sb.Append("qi->").Append(initialState).Append(";\n");
            foreach (KeyValuePair<KeyValuePair<TState, TEvent>, Transition<TState, TEvent>> kv in transitions)
            {
                sb.Append(kv.Value.from).Append(" -> ").Append(kv.Value.to);
                sb.Append(" [ label = \"");
                sb.Append(kv.Value.evt);
                sb.Append("\"];\n");
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Pairs a wrapped action with the argument types it was registered with.
        /// </summary>
        public class ActionWithParameters
		{
			public Action<object[]> underlyingAction;
			public Type[] parameterTypes;

			public ActionWithParameters(Action<object[]> action, params Type[] parameterTypes)
			{
				underlyingAction = action;
				this.parameterTypes = parameterTypes;
			}
		}

    }

}
