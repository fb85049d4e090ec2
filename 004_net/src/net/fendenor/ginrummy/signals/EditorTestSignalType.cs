/*
 * Seven editor test triggers: the daily bonus, four popups, and two play-with-friends lobby
 * variants.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using net.fendenor.ginrummy.game;

namespace net.fendenor.ginrummy.signals
{
  public enum EditorTestSignalType
  {
    DailyBonus,
    WelcomePopup,
    RatePopup,
    WebViewPopup,
    LevelUpPopup,
    PlayWithFriendsLobby,
    PlayWithFriendsKnockLobby
  }
}
