/*
 * Makes each signal bound to commands resolve to one shared instance across contexts. Before
 * calling the base signal command binder, each overload makes sure the type has a singleton,
 * cross-context injection binding, then binds the injected instance rather than the type.
 */
using System;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.api;

namespace net.fendenor.ginrummy
{
	public class CrossContextSignalCommandBinder : SignalCommandBinder
    {
        public override ICommandBinding Bind(object value)
        {
            IInjectionBinding existing = injectionBinder.GetBinding(value);

			IBaseSignal signal = null;
            if (value is Type)
            {
                if (existing == null)
                {
                    existing = injectionBinder.Bind(value) as IInjectionBinding;
                    existing.ToSingleton().CrossContext();
                }
                // If the injected object is not an IBaseSignal, signal stays null and the base
                // binder receives the original Type; values that are not Types skip injection
                // entirely.
                signal = injectionBinder.GetInstance(value as Type) as IBaseSignal;
            }
            return base.Bind(signal ?? value);
        }

        public override ICommandBinding Bind<T>()
        {
			IInjectionBinding existing = injectionBinder.GetBinding<T>();
            if (existing == null)
            {
                injectionBinder.Bind<T>().ToSingleton().CrossContext();
            }
            T instance = injectionBinder.GetInstance<T>();
            return base.Bind(instance);
        }
    }
}
