/*
 * Plays through the guided tutorial game as a guest. It checks each tutorial message word for
 * word, rich-text tags such as color, size and sprite included, and presses the button, sort
 * control or card action each message asks for. The steps go into an array of IEnumerator values
 * and are then yielded one by one, so array order is run order. Near the end, two calculation
 * screens move the total from 84 to 109, which is 84 plus the 25 expected in LeftValue. Finally
 * the test waits for the tutorial popup to disappear.
 */
using IntegrationTest;
using System.Collections;

namespace net.fendenor.ginrummy.test
{
    /// <summary>
    /// This limit has to cover the whole flow, not one step. Many text checks below each allow 30
    /// or 60 on their own, so their sum can reach the overall limit before any single step times
    /// out.
    /// </summary>
    [DynamicTest(TestConstants.RootScene)]
    [Timeout(600f)]
    public class TutorialTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            // Names the log file this test gives the base class. It sits at the top level, not
            // under the Tournament folder the tournament tests use.
            return "tutorial.peaklog";
        }

        /// <summary>
        /// Each target is a hierarchy path under TutorialNotificationView(Clone) or a named game
        /// control. The greeting expects the name Guest, which matches the LoginAsGuest step that
        /// opens the flow.
        /// </summary>
        protected override IEnumerator RunTest()
        {
            // Building the array only calls each helper to get its IEnumerator. For helpers
            // written as iterator methods, no body code runs until the loop below reaches that
            // element, so a later check does not look at the scene before earlier steps are
            // yielded. Card IDs for AssertCardsInHandNotNull, ThrowCard and PickFromPile are
            // passed as given. Each ThrowCard and pick follows the message that describes the hand
            // at that point, so reordering steps breaks the text checks that come after.
            var actions = new[]
            {
                LoginAsGuest(),

                ClickButton("Footer/Tutorial"),
                AssertActive("GameScreenView", true),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "HEY <color=green>Guest</color>, I'm Sam, your assistant.\nLet me help you become one of the best players of Gin Rummy.", 30f),
                ClickButton("TutorialNotificationView(Clone)/HorizontalLayout/ButtonGap/Button", 50, 2),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "If you are ready, let's deal to get 10 cards in your hand.", 60f),
                ClickButton("TutorialNotificationView(Clone)/HorizontalLayout/ButtonGap/Button", 50, 2),

                // DEAL
                AssertCardsInHandNotNull(new[] { 51, 38, 18, 19, 21, 2, 3, 13, 35, 46 }),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "I think <size=40><color=red>J</color><sprite=2></size> is not very helpful.\nDon't worry though, it's just an \"Upcard\". This special beginning card can be <color=green>drawn</color> or <color=green>passed</color> for a non-dealer player. So, better to <color=green>\"PASS\"</color> it, huh?", 30f),
                ClickButton("PassButton", 50, 2),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "Your opponent doesn't want it either.", 30f),
                ClickButton("TutorialNotificationView(Clone)/HorizontalLayout/ButtonGap/Button", 50, 2),

                // OPPONENT PASS THE UPCARD
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "Here we go, it's our turn.\nWe must draw a card from stack pile by <color=green>\"TAPPING\"</color> on facedown cards.", 30f),
                PickFromDeck(30f),

                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "<size=40><color=black>Q</color><sprite=4></size>, Excellent!\nLet's sort our cards by using <color=green>\"7777 BUTTON\"</color>\nand see which one is a good choice for discarding.", 30f),
                ClickButton("GroupSortButton", 50, 2),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "<size=40><color=black>K</color><sprite=4></size> seems Highest rank <color=red>\"10 points\"</color> for deadwood\nand it is not in any set or run.\nLet's discard it by <color=green>\"SWIPING\"</color> on faceup card's deck", 30f),
                ThrowCard(13, 0.5f),

                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "It's our turn again.\n<size=40><color=black>A</color><sprite=4></size> could form a run with <size=40><color=black>2</color><sprite=4></size> - <size=40><color=black>3</color><sprite=4></size>, so lets take it\nby <color=green>\"TAPPING\"</color> on faceup card's deck.", 30f),
                PickFromPile(1),

                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "Keep in mind that, <sprite=3> or more cards of the same suit ranked consecutively is a valid run. However, <sprite=5> is not a valid run.", 30f),
                ClickButton("TutorialNotificationView(Clone)/HorizontalLayout/ButtonGap/Button", 50, 2),

                // SHOW DEADWOOD COUNT
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "DO WE HAVE A KNOCK?\nSorry, your DEADWOOD sum is at \"<size=40><color=red>35</color></size>\". We need \"<size=40><color=green>10</color></size>\" or less to <color=orange>\"KNOCK\"</color> after discarding a card.", 30f),
                ClickButton("TutorialNotificationView(Clone)/HorizontalLayout/ButtonGap/Button", 50, 2),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "Let's discard <size=40><color=red>9</color><sprite=2></size> by <color=green>\"SWIPING\"</color> on face up card's deck to lower the deadwood count as much as possible.", 30f),
                ThrowCard(35, 0.5f),

                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "Oppps, seems <size=40><color=red>9</color><sprite=2></size> useful to her.\nAnyway it's our turn again. Hmm <size=40><color=red>J</color><sprite=1></size>... Guess, you don't need it.\nWe should draw a card from stack pile by <color=green>\"TAPPING\"</color> on it.", 30f),
                PickFromDeck(30f),

                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "<size=40><color=red>7</color><sprite=1></size>, Awesome!\nYou are on your luck day, huh <sprite=6>\nYou can use <color=green>\"1234 BUTTON\"</color> to make a RUN.", 30f),
                ClickButton("RunSortButton", 50, 2),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "AWESOME! We used all the cards on Sets and Runs.\nNow, we're done. There is no DEADWOOD on our hand.\nThat means, we can go <color=green>\"GIN\"</color> and get a <color=green>\"25 POINTS BONUS\"</color> now!", 30f),
                ClickButton("Gin Button", 50, 2),

                // SO LET'S CALCULATE ALL THE POINTS
                AssertActive("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", false, 40f),
                AssertActive("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/CalculationText", true, 40f),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/CalculationText/HeaderText", "SO LET'S CALCULATE ALL THE POINTS", 30f),
                // Hand value should be 84
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/CalculationText/Background/TotalValue", "84", 30f),
                ClickButton("TutorialNotificationView(Clone)/HorizontalLayout/ButtonGap/Button", 50, 2),
                AssertActive("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", true),
                AssertActive("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/CalculationText", false),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", "OMG...I almost forgot to explain the <color=red>\"LAY OFF\"</color> rule.\nThe opponent is allowed to lay off any of their cards that extend the sets and runs laid down by the knocker.", 30f),
                ClickButton("TutorialNotificationView(Clone)/HorizontalLayout/ButtonGap/Button", 50, 2),

                AssertActive("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/InfoText", false),
                AssertActive("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/CalculationText", true),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/CalculationText/HeaderText", "CONGRATS! YOU WON BY REACHING DETERMINED GAME POINTS", 30f),
                // Hand value should be 109
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/CalculationText/Background/TotalValue", "109", 30f),
                AssertText("TutorialNotificationView(Clone)/HorizontalLayout/TextContainer/CalculationText/Background/LeftValue", "25", 30f),
                ClickButton("TutorialNotificationView(Clone)/HorizontalLayout/ButtonGap/Button", 50, 2),
                AssertNotFound("TutorialNotificationView(Clone)", 20f),

                TestPass()
            };

            // Steps are yielded strictly in array order with TestPass last, so TestPass is only
            // reached after every earlier step has been yielded.
            foreach (var action in actions)
            {
                // Nothing else happens between yields; all waiting and checking lives inside each
                // step's own enumerator.
                yield return action;
            }
        }
    }
}
