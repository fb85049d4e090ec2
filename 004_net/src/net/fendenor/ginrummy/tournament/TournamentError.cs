/*
 * Numeric tournament error codes with two helpers: one says which errors mean the tournament
 * should be cancelled, the other turns a code into a short text key.
 */
namespace net.fendenor.ginrummy.tournament {
	public class TournamentError {
		public const int ErrorNoTournament = 1;
		public const int ErrorNotInTournament = 2;
		public const int ErrorNoUserTournament = 3;
		public const int ErrorTournamentDateEnd = 4;
		public const int ErrorNotEnoughChips = 5;
		public const int ErrorAlreadyStarted = 6;
		public const int ErrorInvalidTournamentStatus = 7;
		public const int ErrorInvalidLives = 8;
		public const int ErrorNoTimeToStart = 9;
		public const int ErrorNoGiftInStep = 10;
		public const int ErrorAlreadyClaimed = 11;
		public const int ErrorNotEnoughWins = 12;
		public const int ErrorNotInLostState = 13;
		public const int ErrorLowUserLevel = 14;
		public const int ErrorOpponentNotFound = 15;
		public const int ErrorNoChanceToContinue = 16;

		/// <summary>
		/// Only codes 1 (no tournament) and 4 (end date reached) ask for cancellation; every other
		/// code returns false.
		/// </summary>
		public static bool ShouldCancelTournament(int errorCode) {
			return errorCode == ErrorNoTournament || errorCode == ErrorTournamentDateEnd;
		}

		public static string GetErrorText(int errorCode) {
			switch (errorCode) {
				case ErrorNoTournament:
					return "no_tournament";

				case ErrorNoTimeToStart:
					return "no_time_to_start";

				case ErrorNotInTournament:
					return "not_in_tournament";

				case ErrorLowUserLevel:
					return "low_level";

				case ErrorNotEnoughChips:
					return "not_enough_chips";

				case ErrorAlreadyStarted:
					return "already_started";

				// Only six codes have a key; any other code, for example 16, yields "-".
				default:
					return "-";
			}
		}
	}
}
