/*
 * Twenty-two state machine triggers named with SERVER_, CLIENT_ or APP_ prefixes. Values are
 * implicit from 0 in declaration order, so inserting one renumbers every later member. Members
 * sharing a prefix are not contiguous, because SERVER_END_ROUND, SERVER_END_GAME and
 * SERVER_START_GAME sit among the others; code that tests numeric ranges would therefore misgroup
 * them.
 */
namespace net.fendenor.ginrummy.util.statemachine
{
    public enum FsmEvent
    {
        SERVER_TURN_CHANGE_ME_FIRST_TURN,
        SERVER_TURN_CHANGE_ME_SECOND_TURN,
        SERVER_TURN_CHANGE_OPPONENT_FIRST_TURN,
        SERVER_TURN_CHANGE_OPPONENT_SECOND_TURN,
        SERVER_TURN_CHANGE_ME_PLAY,
        SERVER_TURN_CHANGE_OPPONENT_PLAY,
        SERVER_AWAITING_TURN_CHANGE,
        SERVER_PASS_RESPONSE_FOR_ME,
        SERVER_AUTO_PLAY_RESPONSE_FOR_ME,
        SERVER_MELD_PLAY_RESPONSE,
        CLIENT_CARD_DEAL_FINISHED,
        CLIENT_PASS_BUTTON_CLICKED,
        CLIENT_PICK_CARD,
        CLIENT_THROW_CARD,
        CLIENT_KNOCK_FINISHED,
        SERVER_END_ROUND,
        APP_MELD_ANIM_START,
        APP_MELD_ANIM_END,
        APP_MELD_TIME_OUT,
        SERVER_END_GAME,
        CLIENT_CLOSE_GAME_END_POPUP,
        SERVER_START_GAME
    }
}
