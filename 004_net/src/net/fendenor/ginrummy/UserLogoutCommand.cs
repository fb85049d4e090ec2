/*
 * Logs the user out. It optionally switches to the intro scene first, disconnects from the network
 * service, then resets each injected model and account holder. The quest response fields and the
 * next quest start time are set after gameModel.Reset, so they end as null and DateTime.MinValue
 * whatever Reset leaves there.
 */
using strange.extensions.command.impl;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.director;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.tournament;
using System;

namespace net.fendenor.ginrummy {
  public class UserLogoutCommand : Command {

    #region Injections
    [Inject] public bool shouldReturnToIntro { get; set; }
    [Inject] public AppModel appModel { get; set; }
    [Inject] public UserModel userModel { get; set; }
    [Inject] public GameModel gameModel { get; set; }
    [Inject] public LobbyModel lobbyModel { get; set; }
    [Inject] public ProductModel productModel { get; set; }
    [Inject] public CampaignModel campaignModel { get; set; }
    [Inject] public TournamentModel TournamentModel { get; set; }
    [Inject] public INetworkService networkService { get; set; }
    [Inject] public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }
    [Inject] public WellezoModel wellezoModel { get; set; }
    [Inject] public ChestModel ChestModel { get; set; }
    #endregion

    public override void Execute() {
      // shouldReturnToIntro is the bool passed to the command; when it is false, the current scene
      // stays.
      if (shouldReturnToIntro) {
        GinCamera.SetScene(SceneMeta.Type.INTRO);
      }
      networkService.Disconnect();
      userModel.Reset();
      gameModel.Reset();
      lobbyModel.Reset();
      appModel.Reset();
      productModel.Reset();
      campaignModel.Reset();
      AndroidThirdPartyAccount.Reset();
      TournamentModel.Reset();
      wellezoModel.Reset();
      ChestModel.Reset();
      gameModel.questEventResponse = null;
      gameModel.questInfoResponse = null;
      gameModel.nextQuestEventStartTime = DateTime.MinValue;
    }
  }
}
