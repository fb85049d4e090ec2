using System;
using System.Threading;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy.util
{
	/// <summary>
	/// If the application is paused after a game has ended and the next game does not start in time,
	/// the connection is closed with a background disconnect shortly before the next game is due.
	/// Pauses caused by starting a purchase are ignored.
	/// </summary>
	public class PausedPlayerHandler
	{
		[Inject]
		public ICoroutineRunner CoroutineRunner { get; set; }

		[Inject]
		public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

		[Inject]
		public INetworkService NetworkService { get; set; }

		[Inject]
		public StartPurchaseProductSignal StartPurchaseProductSignal { get; set; }

		private Thread timerThread;
		private EndGameResponse endGameResponse;
		/// <summary>
		/// Set when a purchase starts and cleared on resume, so the pause caused by the store
		/// screen starts no timer.
		/// </summary>
		private bool didPauseAfterPurchase = false;

		[PostConstruct]
		public void PostConstruct()
		{
			ApplicationPausedSignal.AddListener(OnApplicationPause);
			StartPurchaseProductSignal.AddListener(OnStartPurchaseProduct);
		}

		private void OnStartPurchaseProduct(DeveloperPayload obj)
		{
			didPauseAfterPurchase = true;
		}

		#region table change event handling

		public void OnEndGame(EndGameResponse response)
		{
			endGameResponse = response;
			// Covers a game that ends while the app is already in the background.
			if (CoroutineRunner.isApplicationPaused) {
				StartTimer();
			}
		}

		public void OnStartGame()
		{
			// Clearing the response also stops a running countdown at its next 500 ms check,
			// without disconnecting.
			endGameResponse = null;
		}

		public void OnJoinTable()
		{
			endGameResponse = null;
		}

		public void OnLeaveTable()
		{
			endGameResponse = null;
		}

		public void OnLogin()
		{
			endGameResponse = null;
		}

		#endregion

		public void OnApplicationPause(bool paused)
		{
			if (paused && endGameResponse != null && !didPauseAfterPurchase) {
				StartTimer();
			}
			if (!paused) {
				didPauseAfterPurchase = false;
			}
		}

		/// <summary>
		/// Starts a thread that waits until shortly before the next game is due to start.
		/// </summary>
		private void StartTimer()
		{
			if (endGameResponse == null) {
				return;
			}
			// Only one countdown thread at a time; later calls do nothing until it finishes.
			if (timerThread != null) {
				// We did already started the handling thread. Return.
				return;
			}

			// The due time comes from when the end-game message arrived plus the server delay in
			// seconds.
			var nextGameStartTime = endGameResponse.receiveTime.AddSeconds(endGameResponse.nextGameTime);
			var timeToNextGameStart = (nextGameStartTime - DateTime.Now).TotalSeconds;

			// abort 5 seconds before the next game is due to start.
			var timeout = (int)(timeToNextGameStart) - 5;
			// Less than 5 seconds left gives no timer at all.
			if (timeout <= 0) {
				// we are late. Just ignore and return.
				endGameResponse = null;
				return;
			}
			// The timeout is converted to milliseconds for Countdown.
			timerThread = new Thread(() => Countdown(timeout * 1000));
			timerThread.Start();
		}

		private void Countdown(int timeout)
		{
			var totalTime = 0;
			var delta = 500;
			// Polls every 500 ms on the background thread; the fields are shared with the main
			// thread without locking.
			while (endGameResponse != null && totalTime < timeout) {
				Thread.Sleep(delta);
				totalTime += delta;
			}
			// we did not receive game start message in time, have to disconnect before the remote terminates the connection.
			if (endGameResponse != null && CoroutineRunner.isApplicationPaused) {
				NetworkService.BackgroundDisconnect();
			}
			timerThread = null;
			endGameResponse = null;
		}
	}
}
