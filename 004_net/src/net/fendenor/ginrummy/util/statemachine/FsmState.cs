/*
 * Eighteen game flow states with implicit values from GAME_START at 0 to KNOCK_ANIMATION_STARTED
 * at 17. Reordering or inserting a member shifts the numbers after it, and GAME_START is the
 * default for an unset value.
 */
namespace net.fendenor.ginrummy.util.statemachine
{
    public enum FsmState
    {
        GAME_START,
        SHUFFLE_AND_DEAL,
        MY_TURN_PASS,
        WAITING_PASS_RESPONSE,
        WAITING_TURN_CHANGE,
        WAITING_TURN_CHANGE_FOR_OPPONENT,
        WAITING_KNOCK_ANIMATION,
        WAITING_PLAY_RESPONSE,
        WAITING_ROUND_FINISH,
        MY_TURN_THROW,
        MY_TURN_PICK,
        OPPONENT_TURN,
        MELD_START,
        MELD_ANIM_START,
        MELD_ANIM_END,
        GAME_END,
        WAITING_GAME_START,
        KNOCK_ANIMATION_STARTED
    }
}
