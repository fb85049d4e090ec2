// Stand-in for StrangeIoC's command interfaces (strange.extensions.command.api).
namespace strange.extensions.command.api
{
    public interface ICommandBinding
    {
        /// <summary>Adds a command to run when the bound signal is dispatched.</summary>
        ICommandBinding To<T>();
        /// <summary>Runs the commands one after another, each after the one before has released.</summary>
        ICommandBinding InSequence();
        /// <summary>Unbinds after the first dispatch.</summary>
        ICommandBinding Once();
    }

    public interface ICommandBinder
    {
        ICommandBinding Bind<T>();
        ICommandBinding Bind(object value);
    }
}
