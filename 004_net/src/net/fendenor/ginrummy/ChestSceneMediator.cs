/*
 * Strange mediator injected with user, gift, audio and signal services. On registration it hands
 * itself to the view, which passes it on to the controller as the source of those services, and
 * UpdateUserFeatures dispatches the user features request signal.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.audio;
using Wellezo.GinRummyPlus.Gifts;

namespace net.fendenor.ginrummy
{
  public class ChestSceneMediator : strange.extensions.mediation.impl.Mediator
  {
    [Inject]
    public UserModel UserModel { get; set; }

    [Inject]
    public ChestSceneView View { get; set; }

    [Inject]
    public GetUserFeaturesRequestSignal GetUserFeaturesRequestSignal { get; set; }

    [Inject]
    public GiftManager GiftManager { get; set; }

    [Inject]
    public IAudioManager AudioManager { get; set; }

    public override void OnRegister()
    {
      View.Init(this);
    }

    public void UpdateUserFeatures()
    {
      GetUserFeaturesRequestSignal.Dispatch();
    }
  }
}
