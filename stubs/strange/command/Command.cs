// Stand-in for StrangeIoC's Command: Execute runs once; a command that calls Retain stays
// running until Release; Fail stops the sequence it belongs to.
using System;
using strange.extensions.injector.api;

namespace strange.extensions.command.impl
{
    public class Command
    {
        private bool executed;
        private bool finished;

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        internal bool retained { get; private set; }
        internal bool failed { get; private set; }

        /// <summary>Told once when the command has ended (released, or failed).</summary>
        internal Action<Command> onFinished { get; set; }

        public virtual void Execute()
        {
        }

        public virtual void Retain()
        {
            retained = true;
        }

        public virtual void Release()
        {
            retained = false;
            if (executed)
            {
                Finish();
            }
        }

        public virtual void Fail()
        {
            failed = true;
            if (executed)
            {
                Finish();
            }
        }

        internal void Run()
        {
            Execute();
            executed = true;
            if (!retained || failed)
            {
                Finish();
            }
        }

        private void Finish()
        {
            if (finished)
            {
                return;
            }
            finished = true;
            if (onFinished != null)
            {
                onFinished(this);
            }
        }
    }
}
