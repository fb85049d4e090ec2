/*
 * Reads the ChestOpenResponse that GinCamera holds under ResponseParameter and passes it, with the
 * mediator, to the reward controller. When the response reports any special feature, the view
 * requests fresh user features three seconds later.
 */
using MovementEffects;
using UnityEngine;

namespace net.fendenor.ginrummy
{
  public class ChestSceneView : strange.extensions.mediation.impl.View
  {
    public const string ResponseParameter = "ChestOpenResponse";

    [SerializeField]
    private ChestSceneController rewardPanel;

    private ChestSceneMediator mediator;

    private ChestOpenResponse chestOpenResponse;

    public void Init(ChestSceneMediator chestMediator)
    {
      mediator = chestMediator;
      chestOpenResponse = GinCamera.GetParameter<ChestOpenResponse>(ResponseParameter);
      rewardPanel.SetData(chestOpenResponse, mediator);
      if (chestOpenResponse.HaveAnySpecialFeature())
      {
        Timing.RunCoroutine(UpdateUserFeatures());
      }
    }

    private System.Collections.Generic.IEnumerator<float> UpdateUserFeatures()
    {
      //Chest opening animations take almost 3 seconds, so the feature update waits for them.
      yield return Timing.WaitForSeconds(3f);
      mediator.UpdateUserFeatures();
    }

    /// <summary>
    /// Unloads the scene directly, without the controller's exit fades or its music and orbit sound
    /// handling.
    /// </summary>
    public void OnLeavePressed()
    {
      GinCamera.UnloadTopScene(null, null);
    }
  }
}
