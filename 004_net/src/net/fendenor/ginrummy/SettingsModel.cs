/*
 * Holds the user's on/off preferences for sound, notifications, friend requests, vibration,
 * challenges, chat, meld texts and auto sort. Each setter writes its value to PlayerPrefs right
 * away under its own key, and SoundOn also mutes or unmutes the injected audio manager. Until
 * LoadSettings runs, every value reads false.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.audio;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class SettingsModel
	{
		private const string soundSettingsKey = "SoundSettingsKey";
		private const string notificationSettingsKey = "NotificationSettingsKey";
		private const string friendRequestSettingsKey = "FriendRequestSettingsKey";
		private const string vibrationSettingsKey = "VibrationSettingsKey";
		private const string challengeSettingsKey = "ChallengeSettingsKey";
		private const string chatSettingsKey = "ChatSettingsKey";
		private const string meldTextsSettingsKey = "MeldTextsSettingsKey";
		private const string autoSortSettingsKey = "AutoSortSettingsKey";

		private bool soundOn = false;
		private bool notificationOn = false;
		private bool friendRequestOn = false;
		private bool vibrationOn = false;
		private bool challengeOn = false;
		private bool chatOn = false;
		private bool meldTextsOn = false;
		private bool autoSortOn = false;

		[Inject]
		public IAudioManager AudioManager{ set; get; }

		public bool SoundOn
		{
			set
			{
				// AudioManager must be injected before the first assignment, including the one
				// made by LoadSettings.
				AudioManager.Mute (!value);
				soundOn = value;
				PlayerPrefsUtil.SetBool (soundSettingsKey, soundOn);
			}
			get
			{
				return soundOn;
			}
		}
		    
		public bool NotificationOn{
			set {
				notificationOn = value;
				PlayerPrefsUtil.SetBool ( notificationSettingsKey, notificationOn);
			}
			get {
				return notificationOn;
			}
		}
		
		public bool FriendRequestOn {
			set {
				friendRequestOn = value;
				PlayerPrefsUtil.SetBool ( friendRequestSettingsKey, friendRequestOn);
			}
			get {
				return friendRequestOn;
			}
		}
		
		public bool VibrationOn
		{
			set{
				vibrationOn = value;
				PlayerPrefsUtil.SetBool ( vibrationSettingsKey, vibrationOn);
			}
			get{
				return vibrationOn;
			}
		}
		
		/// <summary>
		/// LobbyModel.IsChallengeRequestsEnabled requires this to be true before incoming
		/// challenges are allowed.
		/// </summary>
		public bool ChallengeOn
		{
			set {
				challengeOn = value;
				PlayerPrefsUtil.SetBool( challengeSettingsKey, challengeOn );
			}
			get {
				return challengeOn;
			}	
		}

		public bool ChatOn
		{
			set {
				chatOn = value;
				PlayerPrefsUtil.SetBool( chatSettingsKey, chatOn );
			}
			get {
				return chatOn;
			}	
		}

		public bool MeldTextsOn
		{
			set {
				meldTextsOn = value;
				PlayerPrefsUtil.SetBool(meldTextsSettingsKey, meldTextsOn);
			}
			get {
				return meldTextsOn;
			}
		}

		public bool AutoSortOn
		{
			set {
				autoSortOn = value;
				PlayerPrefsUtil.SetBool( autoSortSettingsKey, autoSortOn );
			}
			get {
				return autoSortOn;
			}	
		}
		
		public void LoadSettings()
		{
			// Stops the device screen from sleeping while the app is open.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// Values go through the setters, so each is written back to PlayerPrefs and sound
			// muting is applied; a missing key loads as true, so a first launch has every option
			// on.
			SoundOn = PlayerPrefsUtil.GetBool(soundSettingsKey, true);
			NotificationOn = PlayerPrefsUtil.GetBool(notificationSettingsKey, true);
			FriendRequestOn = PlayerPrefsUtil.GetBool(friendRequestSettingsKey, true);
			VibrationOn = PlayerPrefsUtil.GetBool(vibrationSettingsKey, true);
			ChallengeOn = PlayerPrefsUtil.GetBool(challengeSettingsKey, true);
			ChatOn = PlayerPrefsUtil.GetBool(chatSettingsKey, true);
			MeldTextsOn = PlayerPrefsUtil.GetBool(meldTextsSettingsKey, true);
			AutoSortOn = PlayerPrefsUtil.GetBool (autoSortSettingsKey, true);
		}
	}
}
