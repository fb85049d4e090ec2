// Stand-in for StrangeIoC's CommandBinder, SignalCommandBinder and command bindings: a signal's
// dispatch creates each bound command, injects it (the dispatch arguments by their types) and
// executes it; a sequence runs the next command only after the one before has released.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.api;

namespace strange.extensions.command.impl
{
    public class CommandBinding : ICommandBinding
    {
        internal readonly List<Type> commands = new List<Type>();

        internal bool isSequence { get; private set; }
        internal bool isOnce { get; private set; }

        public ICommandBinding To<T>()
        {
            commands.Add(typeof(T));
            return this;
        }

        public ICommandBinding InSequence()
        {
            isSequence = true;
            return this;
        }

        public ICommandBinding Once()
        {
            isOnce = true;
            return this;
        }
    }

    public class CommandBinder : ICommandBinder
    {
        private readonly Dictionary<object, CommandBinding> bindings = new Dictionary<object, CommandBinding>();

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public virtual ICommandBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        /// <summary>The binding of a key; binding a key again adds to the same binding.</summary>
        public virtual ICommandBinding Bind(object value)
        {
            CommandBinding binding;
            if (!bindings.TryGetValue(value, out binding))
            {
                binding = new CommandBinding();
                bindings[value] = binding;
            }
            return binding;
        }

        protected virtual void Unbind(object value)
        {
            bindings.Remove(value);
        }

        /// <param name="payload">values that the commands get injected by type</param>
        protected void ReactTo(object key, IDictionary<Type, object> payload)
        {
            CommandBinding binding;
            if (!bindings.TryGetValue(key, out binding))
            {
                return;
            }
            if (binding.isOnce)
            {
                Unbind(key);
            }
            List<Type> commands = new List<Type>(binding.commands);
            if (binding.isSequence)
            {
                RunSequence(commands, 0, payload);
            }
            else
            {
                foreach (Type type in commands)
                {
                    CreateCommand(type, payload).Run();
                }
            }
        }

        private void RunSequence(List<Type> commands, int index, IDictionary<Type, object> payload)
        {
            if (index >= commands.Count)
            {
                return;
            }
            Command command = CreateCommand(commands[index], payload);
            command.onFinished = done =>
            {
                if (!done.failed)
                {
                    RunSequence(commands, index + 1, payload);
                }
            };
            command.Run();
        }

        private Command CreateCommand(Type type, IDictionary<Type, object> payload)
        {
            Injector injector = injectionBinder.injector as Injector;
            Command command = injector.Create(type, payload, null) as Command;
            if (command == null)
            {
                throw new InjectionException(type.FullName + " is not a Command");
            }
            return command;
        }
    }

    public class SignalCommandBinder : CommandBinder
    {
        private readonly Dictionary<IBaseSignal, Action<IBaseSignal, object[]>> hooks =
            new Dictionary<IBaseSignal, Action<IBaseSignal, object[]>>();

        /// <param name="value">a signal</param>
        public override ICommandBinding Bind(object value)
        {
            IBaseSignal signal = value as IBaseSignal;
            if (signal == null)
            {
                throw new InjectionException("Only signals can be bound to commands, not " + value);
            }
            if (!hooks.ContainsKey(signal))
            {
                Action<IBaseSignal, object[]> hook = OnDispatch;
                hooks[signal] = hook;
                signal.AddPlainListener(hook);
            }
            return base.Bind(signal);
        }

        protected override void Unbind(object value)
        {
            base.Unbind(value);
            IBaseSignal signal = value as IBaseSignal;
            Action<IBaseSignal, object[]> hook;
            if (signal != null && hooks.TryGetValue(signal, out hook))
            {
                signal.RemovePlainListener(hook);
                hooks.Remove(signal);
            }
        }

        private void OnDispatch(IBaseSignal signal, object[] args)
        {
            Dictionary<Type, object> payload = new Dictionary<Type, object>();
            Type[] types = signal.GetTypes();
            for (int i = 0; i < types.Length && i < args.Length; i++)
            {
                // A second argument of a type already in the payload is dropped, so commands get
                // the first. StrangeIoC instead throws when a signal carries two values of one
                // type.
                if (!payload.ContainsKey(types[i]))
                {
                    payload[types[i]] = args[i];
                }
            }
            ReactTo(signal, payload);
        }
    }
}
