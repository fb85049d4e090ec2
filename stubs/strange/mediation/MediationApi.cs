// Stand-in for StrangeIoC's mediation interfaces (strange.extensions.mediation.api).
namespace strange.extensions.mediation.api
{
    public interface IMediationBinding
    {
        IMediationBinding To<T>();
        IMediationBinding ToMediator<T>();
    }

    public interface IMediationBinder
    {
        IMediationBinding Bind<T>();
        IMediationBinding BindView<T>();
    }
}
