/*
 * Replays application_paused_test.peaklog as user -1007 in RootScene, excluded on Android and
 * iPhone, with a timeout of 180. It walks through guest login, the lobby and a first game turn,
 * then checks the pile, the deck and the hand.
 */
namespace net.fendenor.ginrummy.test
{
	[IntegrationTest.DynamicTest("RootScene")]
	[IntegrationTest.ExcludePlatform(UnityEngine.RuntimePlatform.Android, UnityEngine.RuntimePlatform.IPhonePlayer)]
	[IntegrationTest.Timeout(180f)]
	public class ApplicationPauseDuringGameTest : IntegrationTestBase
	
	{
		protected override System.Collections.IEnumerator RunTest ()
		{
			System.Collections.IEnumerator[] actions = {
				LoginAsGuest(),
				WaitForLobbyScreen(30),
				ClickButton("Rookies/UI Images/Play Now"),
				WaitForGameScreen(30),
				ClickButton("PassButton"),
				PickFromPileAndThrow(23, 12),
				AssertTopPileCard(12),
				CheckDeckStackCount(29),
				AssertCardsInHandNotNull(8, 35, 50, 15, 31, 23, 40, 36, 49, 14),
				TestPass()
			};
			// Each step is yielded in turn, so the next one starts only after the previous one
			// finishes.
			foreach (System.Collections.IEnumerator action in actions) {
				yield return action;
			}
		}

		protected override string TestFile()
		{
			return "application_paused_test.peaklog";
		}

		protected override void SetUp()
		{
			base.SetUp();
			// Set after the base setup and reset in TearDown so the flag does not carry into the
			// next test.
			lobbyModel.didReceiveDailyBonusResponse = true;
		}

		protected override void TearDown()
		{
			base.TearDown();
			lobbyModel.didReceiveDailyBonusResponse = false;
		}

		protected override string GetUserId()
		{
			return "-1007";
		}
	}
}
