// Stand-in for StrangeIoC's Mediator: a MonoBehaviour put beside its view, injected with that
// view, told OnRegister when it is ready and OnRemove when its view goes.
using System.Collections.Generic;
using strange.extensions.signal.api;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class Mediator : MonoBehaviour
    {
        /// <summary>The [ListensTo] listeners added for this mediator, removed with it.</summary>
        internal readonly List<KeyValuePair<IBaseSignal, System.Action<IBaseSignal, object[]>>> signalListeners =
            new List<KeyValuePair<IBaseSignal, System.Action<IBaseSignal, object[]>>>();

        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }
    }
}
