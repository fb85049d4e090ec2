// Stand-in for StrangeIoC's injector interfaces (strange.extensions.injector.api), with the
// members that the game calls.
using System;

namespace strange.extensions.injector.api
{
    public interface IInjectionBinding
    {
        IInjectionBinding To<T>();
        IInjectionBinding ToSingleton();
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToName(object name);
        IInjectionBinding CrossContext();
    }

    public interface IInjector
    {
        object Inject(object target);
    }

    public interface IInjectionBinder
    {
        IInjector injector { get; }
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(object key);
        void Unbind<T>();
        IInjectionBinding GetBinding<T>();
        IInjectionBinding GetBinding(object key);
        T GetInstance<T>();
        object GetInstance(Type type);
    }

    public interface ICrossContextInjectionBinder : IInjectionBinder
    {
    }
}

namespace strange.extensions.injector
{
    /// <summary>A binding is missing or cannot be satisfied.</summary>
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message)
        {
        }
    }
}
