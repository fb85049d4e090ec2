/*
 * Immutable record of one edge: the state it leaves, the event that fires it, the state it enters.
 */
namespace net.fendenor.gaminglib.fsm
{
	public class Transition<TState, TEvent>
	{
		public readonly TState from;
		public readonly TEvent evt;
        public readonly TState to;

        public Transition(TState from, TEvent evt, TState to)
		{
			this.from = from;
			this.evt = evt;
			this.to = to;
		}
    }
}
