/*
 * Runs a tutorial as an ordered list of steps, each a state paired with an action, and reports a
 * stage name and number for the current state. Callers register steps with AddState, call Start to
 * run the first, and call MoveToNextState to run the one after currentIndex. The sequence follows
 * registration order, not enum order. Several states share one name and number, so consecutive
 * steps can report the same stage.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	public class TutorialStateMachine
	{
		public enum TutorialState
		{
			Intro,
			GoOn,
			CardDeal,
			Pass,
			OpponentPass,
			PickQueen,
			GroupSort,
			ThrowKing,
			OpponentPlaysAce,
			PickAce,
			RunRule,
			CheckKnock,
			ThrowNine,
			OpponentPlaysJack,
			PickSeven,
			RunSort,
			Gin,
			CardLayoff,
			DeadwoodDisplay,
			LayoffInfo,
			GinAnimation,
			PlayNow
		}

		public TutorialState currentState
		{
			get
			{
				// Throws if no step has been added, since currentIndex starts at 0 and would index
				// an empty list.
				return steps[currentIndex].state;
			}
		}

		struct StateEvent
		{
			public string name;
			public int no;

			public StateEvent(string name, int no)
			{
				this.name = name;
				this.no = no;
			}
		}

		private Dictionary<TutorialState, StateEvent> stateNameDictionary;

		private int currentIndex;

		public class TutorialStep
		{
			public TutorialState state;
			public Action action;

			public TutorialStep(TutorialState state, Action action)
			{
				this.state = state;
				this.action = action;
			}
		}

		private List<TutorialStep> steps;

		public TutorialStateMachine()
		{
			// Every enum member has an entry here; pairs such as CardDeal and Pass both map to
			// PassStage and 3.
			stateNameDictionary = new Dictionary<TutorialState, StateEvent>
			{
				{ TutorialState.Intro, new StateEvent("Greetings", 1) },
				{ TutorialState.GoOn, new StateEvent("GoOn", 2) },
				{ TutorialState.CardDeal, new StateEvent("PassStage", 3) },
				{ TutorialState.Pass, new StateEvent("PassStage", 3) },
				{ TutorialState.OpponentPass, new StateEvent("TurnChangeBack", 4) },
				{ TutorialState.PickQueen, new StateEvent("Tapping 1", 5) },
				{ TutorialState.GroupSort, new StateEvent("7777ButtonStage", 6) },
				{ TutorialState.ThrowKing, new StateEvent("Throw 1", 7) },
				{ TutorialState.OpponentPlaysAce, new StateEvent("Throw 1", 7) },
				{ TutorialState.PickAce, new StateEvent("PickingAce", 8) },
				{ TutorialState.RunRule, new StateEvent("RunSetInfo", 9) },
				{ TutorialState.CheckKnock, new StateEvent("KnockInfo", 10) },
				{ TutorialState.ThrowNine, new StateEvent("Throw 2", 11) },
				{ TutorialState.OpponentPlaysJack, new StateEvent("PickingCard", 12) },
				{ TutorialState.PickSeven, new StateEvent("PickingCard", 12) },
				{ TutorialState.RunSort, new StateEvent("1234ButtonStage", 13) },
				{ TutorialState.Gin, new StateEvent("GinStage", 14) },
				{ TutorialState.CardLayoff, new StateEvent("PointCalculate", 15) },
				{ TutorialState.DeadwoodDisplay, new StateEvent("PointCalculate", 15) },
				{ TutorialState.LayoffInfo, new StateEvent("LayOffInfo", 16) },
				{ TutorialState.GinAnimation, new StateEvent("ScoreInfo", 17) },
				{ TutorialState.PlayNow, new StateEvent("PlayNowStage", 18) }
			};

			steps = new List<TutorialStep>();
		}

		public void AddState(TutorialState state, Action action)
		{
			steps.Add(new TutorialStep(state, action));
		}

		public void MoveToNextState()
		{
			// Past the last step PlayState returns at once, so currentIndex stays on the final
			// step and no action runs.
			PlayState(currentIndex + 1);
		}

		public void Start()
		{
			PlayState(0);
		}

		private void PlayState(int index)
		{
			if (index < 0 || index >= steps.Count)
			{
				return;
			}
			// currentIndex is set before the action runs, so an action that reads currentState or
			// calls MoveToNextState sees its own step as current.
			currentIndex = index;
			TutorialStep step = steps[index];
			if (step.action != null)
			{
				step.action.Invoke();
			}
		}

		public string GetStateName()
		{
			StateEvent stateEvent;
			bool foundEvent = stateNameDictionary.TryGetValue(currentState, out stateEvent);
			if (foundEvent)
			{
				return stateEvent.name;
			}
			// Reached only for a value outside the declared members, since the dictionary covers
			// them all; such a value prints as its number, e.g. UnknownState#30.
			return "UnknownState#" + currentState;
		}

		public string GetStateNo()
		{
			StateEvent stateEvent;
			bool foundEvent = stateNameDictionary.TryGetValue(currentState, out stateEvent);
			if (foundEvent)
			{
				return stateEvent.no.ToString();
			}
			// Uses the same fallback as GetStateName, so the result is not always numeric.
			return "UnknownState#" + currentState;
		}
	}
}
