/*
 * Unity component that, in Awake, creates a StrangeIoC MVCS context bound to itself; the nested
 * context class adds nothing beyond the base MVCSContext.
 */
using strange.extensions.context.api;
using strange.extensions.context.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class WheelOfFortuneContextView : ContextView
    {
        private class WheelOfFortuneContext : MVCSContext
        {
            public WheelOfFortuneContext(MonoBehaviour context) : base(context)
            {

            }
        }

        void Awake()
        {
            context = new WheelOfFortuneContext(this);
        }

    }
}
