/*
 * Turns raw server frames into typed response objects and routes each one to the signal registered
 * for its kind. GenerateResponse decodes the bytes as UTF-8 and pulls the numeric command code out
 * with a regular expression. It then logs the frame, runs any local side effects tied to that code
 * (notifications, paused-player bookkeeping, the ping timestamp) and deserializes the JSON into
 * the matching Response subclass. DispatchResponse takes such an object, switches on its
 * deserialized command field and casts it back to the same subclass before handing it to the
 * injected signal. The two switches must stay paired: the type built for a code in
 * GenerateResponse has to match the cast in DispatchResponse, or dispatch fails into its catch
 * block.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	/// <summary>
	/// Holds no state apart from the regex and the injected collaborators. The [Inject] properties
	/// are filled by property injection, so no member below can be used before the container has
	/// set them; an unset property would surface as a NullReferenceException at its first use.
	/// </summary>
	public class ResponseFactory : IResponseFactory
	{
		/// <summary>
		/// Captures the digits after the first "command": key in the raw text, without parsing the
		/// whole JSON. The pattern allows no whitespace after the colon and no minus sign:
		/// {"command":12,"a":1} yields 12, while {"command": 12} and "command":-3 do not match.
		/// </summary>
		private readonly Regex commandRegex = new Regex(@"""command"":(\d+)");
		
		/// <summary>
		/// Used only by LogResponse and by the catch block of DispatchResponse.
		/// </summary>
		[Inject]
		public IPeakLogger logger { get; set; }
		
		/// <summary>
		/// Called inside GenerateResponse for start game, turn change, round finish and end game
		/// frames, so local notifications fire at parse time, before any signal listener runs.
		/// </summary>
		[Inject]
		public LocalNotificationHelper localNotificationHelper{ get; set; }
		
		/// <summary>
		/// Told about login, join table, leave table, start game and end game frames from
		/// GenerateResponse, again before the response is dispatched.
		/// </summary>
		[Inject]
		public PausedPlayerHandler pausedPlayerHandler{ get; set; }

		/// <summary>
		/// From here down, each signal is the target of exactly one case in DispatchResponse.
		/// Adding a response kind needs a property here, a deserialization case in GenerateResponse
		/// and a dispatch case that casts to the same type.
		/// </summary>
		[Inject]
		public LoginResponseSignal loginResponseSignal { get; set; }
		
		[Inject]
		public JoinTableResponseSignal joinTableResponseSignal{ get; set; }
		
		[Inject]
		public LeaveTableResponseSignal leaveTableResponseSignal{ get; set; }

		[Inject]
		public StartGameResponseSignal startGameResponseSignal{ get; set; }
		
		[Inject]
		public PassResponseSignal passResponseSignal{ get; set; }
		
		[Inject]
		public PlayResponseSignal playResponseSignal{ get; set; }

		[Inject]
		public TurnChangeResponseSignal turnChangeResponseSignal { get; set; }
		
		[Inject]
		public UserInfoChangeResponseSignal userInfoChangeResponseSignal{ get; set; }
		
		[Inject]
		public RoundFinishResponseSignal roundFinishResponseSignal{ get; set; }
		
		[Inject]
		public InviteUserResponseSignal inviteUserResponseSignal{ get; set; }
		
		[Inject]
		public UserLeftResponseSignal userLeftResponseSignal{ get; set; }
		
		[Inject]
		public UserJoinedResponseSignal userJoinedResponseSignal{ get; set; }

		[Inject]
		public EndGameResponseSignal endGameResponseSignal{ get; set; }
		
		[Inject]
		public DeckFinishResponseSignal deckFinishResponseSignal{ get; set; }

		[Inject]
		public JoinRoomResponseSignal joinRoomResponseSignal{ get; set; }
		
		[Inject]
		public CreateTableResponseSignal createTableResponseSignal{ get; set; }

		[Inject]
		public TimeBonusResponseSignal timeBonusResponseSignal { get; set; }
		
		[Inject]
		public UserProfileResponseSignal userProfileResponseSignal{ get; set; }
		
		/// <summary>
		/// Dispatched without a payload; for this code the parsed response is only used to reach
		/// the switch.
		/// </summary>
		[Inject]
		public UserSecondConnectionSignal userSecondConnectionSignal{ get; set; }

		[Inject]
		public InboxResponseSignal inboxResponseSignal { get; set; }
		
		[Inject]
		public InboxCountResponseSignal inboxCountResponseSignal { get; set; }
		
		[Inject]
		public RestartMessageResponseSignal restartMessageResponseSignal { get; set; }
		
		[Inject]
		public RestoreGameResponseSignal restoreGameResponseSignal { get; set; }

		[Inject]
		public InvitableUserListResponseSignal invitableUserListResponseSignal { get; set; }
		
		[Inject]
		public FriendStatusChangeResponseSignal friendStatusChangeResponseSignal { get; set; }
		
		[Inject]
		public IncomingFriendshipResponseSignal incomingFriendshipResponseSignal { get; set; }
		
		[Inject]
		public SentFriendshipResponseSignal sentFriendshipResponseSignal { get; set; }
		
		[Inject]
		public RemoveFriendResponseSignal removeFriendResponseSignal { get; set; }

		[Inject]
		public EmoticonResponseSignal emoticonResponseSignal { get; set; }
		
		[Inject]
		public ChatResponseSignal chatResponseSignal { get; set; }
		
		[Inject]
		public AutoPickRoomResponseSignal autoPickRoomResponseSignal { get; set; }

		[Inject]
		public GetFriendsResponseSignal getFriendsResponseSignal { get; set; }
		
		[Inject]
		public GetOnlineFriendsResponseSignal getOnlineFriendsResponseSignal { get; set; }
		
		[Inject]
		public OpponentReadyToStartResponseSignal opponentReadyToStartResponseSignal { get; set; }
		
		[Inject]
		public JoinFriendTableResponseSignal joinFriendTableResponseSignal { get; set; }
		
		[Inject]
		public PlayNowResponseSignal playNowResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.QuestEventResponseSignal questEventResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.QuestEventSpinResponseSignal questEventSpinResponseSignal { get; set; }

		[Inject]
		public FeedbackResponseSignal feedbackResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.QuestInfoResponseSignal questInfoResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentJoinResponseSignal TournamentJoinResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentStartResponseSignal TournamentStartResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentCancelResponseSignal TournamentCancelResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentLeaveResponseSignal TournamentLeaveResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentInfoResponseSignal TournamentInfoResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentChanceToContinueResponseSignal TournamentChanceToContinueResponseSignal { get; set; }

		/// <summary>
		/// Receives the base GinRummyResponse, because GenerateResponse deserializes this code into
		/// no subclass.
		/// </summary>
		[Inject]
		public net.fendenor.ginrummy.signals.UserAgreementResponseSignal UserAgreementResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentPlayNowCancelResponseSignal TournamentPlayNowCancelResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentClaimGiftResponseSignal TournamentClaimGiftResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentContinueResponseSignal TournamentContinueResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentPlayNowResponseSignal TournamentPlayNowResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentFriendResponseSignal TournamentFriendResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.TournamentStartedResponseSignal TournamentStartedResponseSignal { get; set; }

		[Inject]
		public net.fendenor.ginrummy.signals.ChestOpenResponseSignal ChestOpenResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.ChestUpdateResponseSignal ChestUpdateResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.ChestActivateResponseSignal ChestActivateResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.ChestInfoResponseSignal ChestInfoResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.ChestWonResponseSignal ChestWonResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.InboxMessageThreadsResponseSignal InboxMessageThreadsResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.InboxMessageThreadContentResponseSignal InboxMessageThreadContentResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.InboxMessageReceiveResponseSignal InboxMessageReceiveResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.InboxMessageCountResponseSignal InboxMessageCountResponseSignal { get; set; }

		[Inject]
		public net.fendenor.ginrummy.signals.GiftGetAllResponseSignal GiftGetAllResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.GiftGainedResponseSignal GiftGainedResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.GiftSendResponseSignal GiftSendResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.GiftReceivedResponseSignal GiftReceivedResponseSignal { get; set; }

		[Inject]
		public net.fendenor.ginrummy.signals.WinStreakShowRecoverResponseSignal WinStreakShowRecoverResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.WinStreakRecoverResponseSignal WinStreakRecoverResponseSignal { get; set; }
		
		[Inject]
		public net.fendenor.ginrummy.signals.WinStreakDataUpdateResponseSignal WinStreakDataUpdateResponseSignal { get; set; }

		/// <summary>
		/// Returns the command code of a raw JSON message, or 0 when the message is null or carries
		/// no matching "command": field. Only the first match counts, so text containing the key
		/// more than once is classified by the earliest occurrence. A digit run too large for int
		/// makes int.Parse throw OverflowException, which nothing here catches.
		/// </summary>
		public int GetCommand (string message)
		{
			// A null message is answered with 0 instead of an exception.
			if( message != null)
			{
				Match matches = commandRegex.Match(message);
				// The pattern has one capture group, so a successful match has two groups: the
				// whole match and the digits.
				if (matches.Success && matches.Groups.Count >= 2) 
				{
					int cmd = int.Parse(matches.Groups[1].Value);
					return cmd;
				}
			}
			return 0;
		}

		/// <summary>
		/// Builds the typed response for one received frame. It returns null for ping frames, for
		/// restart-message frames of an unrecognized notification type and for any code with no
		/// case. A null result passed on to DispatchResponse ends in its catch block and is logged
		/// as a failure. A null data array throws at data.Length.
		/// </summary>
		public Response GenerateResponse (byte[] data)
		{
			// The whole array is decoded, so it is expected to hold one complete message and
			// nothing beyond it.
			string message = Encoding.UTF8.GetString(data, 0, data.Length);
			int command = GetCommand(message);
			// Logging happens before the switch, so every frame is logged once, including pings
			// and unknown codes that yield no response object.
			LogResponse(message, command);

			// Side effects in a case run here, once per frame, and before dispatch. Every case
			// that returns a typed object needs a case in DispatchResponse casting to the same
			// type.
			switch (command)
			{
			//Ping
			case GinRummyNetworkCommandConstants.PING:
				// A ping only refreshes the static receive timestamp on TCPSocket and yields no
				// object, so nothing is dispatched for it. DateTime.Now is local time, so code
				// comparing against this field must use local time too.
				TCPSocket.lastPingReceiveTime = System.DateTime.Now;
				return null;
			//Login
			case GinRummyNetworkCommandConstants.LOGIN:
				// The handler is told about the login before the LoginResponse is deserialized. If
				// JsonUtility throws on a malformed payload, the handler has already been
				// notified.
				pausedPlayerHandler.OnLogin();
				return JsonUtility.FromJson<LoginResponse>(message);
			// Join table response
			case GinRummyNetworkCommandConstants.JOIN_TABLE:
				// Same order as login: the handler hears of the join before the response is
				// parsed.
				pausedPlayerHandler.OnJoinTable();
				return JsonUtility.FromJson<JoinTableResponse>(message);
			//Leave table response
			case GinRummyNetworkCommandConstants.LEAVE_TABLE:
				pausedPlayerHandler.OnLeaveTable();
				return JsonUtility.FromJson<LeaveTableResponse>(message);
			//Start game response
			case GinRummyNetworkCommandConstants.START_GAME:
				// The start notification is sent first, then the paused-player handler runs, and
				// both happen before deserialization.
				localNotificationHelper.SendGameStartNotification();
				pausedPlayerHandler.OnStartGame();
				return JsonUtility.FromJson<StartGameResponse>(message);
			//Pass response
			case GinRummyNetworkCommandConstants.PASS:
				return JsonUtility.FromJson<PassResponse>(message);
			//Play response
			case GinRummyNetworkCommandConstants.PLAY:
				return JsonUtility.FromJson<PlayResponse> (message);
			//Turn change response
			case GinRummyNetworkCommandConstants.TURN_CHANGE:
				// Parsed before returning because the notification helper needs the response
				// contents; the same object is then returned for dispatch.
				TurnChangeResponse turnChangeResponse = JsonUtility.FromJson<TurnChangeResponse>(message);
				localNotificationHelper.SendTurnChangeNotification(turnChangeResponse);
				return turnChangeResponse;
			//User info change response
			case GinRummyNetworkCommandConstants.USER_INFO_CHANGE:
				return JsonUtility.FromJson<UserInfoChangeResponse>(message);
			//Round finish response
			case GinRummyNetworkCommandConstants.ROUND_FINISH:
				// Same pattern as turn change: parse, notify with the parsed object, return it
				// unchanged.
				RoundFinishResponse roundFinishResponse = JsonUtility.FromJson<RoundFinishResponse>(message);
				localNotificationHelper.SendRoundFinishNotification(roundFinishResponse);
				return roundFinishResponse;
			//Invite user response
			case GinRummyNetworkCommandConstants.INVITE_USER:
				return JsonUtility.FromJson<InviteUserResponse>(message);
			//User left response
			case GinRummyNetworkCommandConstants.USER_LEFT:
				return JsonUtility.FromJson<UserLeftResponse>(message);
			//User joined response
			case GinRummyNetworkCommandConstants.USER_JOINED:
				return JsonUtility.FromJson<UserJoinedResponse>(message);
			//End game response
			case GinRummyNetworkCommandConstants.END_GAME:
				// Both the notification helper and the paused-player handler receive the parsed
				// object, in that order, before it is returned for dispatch.
				EndGameResponse endGameResponse = JsonUtility.FromJson<EndGameResponse>(message);
				localNotificationHelper.SendGameEndNotification(endGameResponse);
				pausedPlayerHandler.OnEndGame(endGameResponse);
				return endGameResponse;
			//Deck finish response
			case GinRummyNetworkCommandConstants.DECK_FINISH:
				return JsonUtility.FromJson<DeckFinishResponse>(message);
			//Feedback response
			case GinRummyNetworkCommandConstants.FEEDBACK:
				return JsonUtility.FromJson<FeedbackResponse>(message);

			//Time bonus response
			case GinRummyNetworkCommandConstants.TIME_BONUS:
				return JsonUtility.FromJson<TimeBonusResponse>(message);

			//Join room response
			case GinRummyNetworkCommandConstants.CONNECT_ROOM:
				// The CONNECT_ROOM code maps to JoinRoomResponse; the dispatch case for that code
				// casts to the same type.
				return JsonUtility.FromJson<JoinRoomResponse>(message);
			//Create table response
			case GinRummyNetworkCommandConstants.CREATE_TABLE:
				return JsonUtility.FromJson<CreateTableResponse>(message);
			//User profile response
			case GinRummyNetworkCommandConstants.USER_PROFILE:
				return JsonUtility.FromJson<UserProfileResponse>(message);
			//Second connection response
			case GinRummyNetworkCommandConstants.SECOND_CONNECTION:
				// Only the command matters for a second connection, so the base response type is
				// enough; DispatchResponse fires its signal with no argument.
				return JsonUtility.FromJson<GinRummyResponse>(message);
			//Inbox response
			case GinRummyNetworkCommandConstants.INBOX:
				return JsonUtility.FromJson<InboxResponse>(message);
			//Inbox count response
			case GinRummyNetworkCommandConstants.INBOX_COUNT:
				return JsonUtility.FromJson<InboxCountResponse>(message);
			//Restart message response
			case GinRummyNetworkCommandConstants.RESTART_MESSAGE:
				// The payload is read twice: first as CustomNotificationResponse only to learn
				// CustomNotificationType, then again as the concrete type that value selects. A
				// PREPARED_HAND type becomes a PreparedHandResponse, a RESTART_MESSAGE type
				// becomes a RestartMessageResponse, and any other type returns null.
				CustomNotificationResponse customMessageResponse = JsonUtility.FromJson<CustomNotificationResponse>(message);
				if(customMessageResponse.CustomNotificationType == CustomNotificationResponseType.PREPARED_HAND)
				{
					return JsonUtility.FromJson<PreparedHandResponse>(message);
				}
				if(customMessageResponse.CustomNotificationType == CustomNotificationResponseType.RESTART_MESSAGE)
				{
					return JsonUtility.FromJson<RestartMessageResponse>(message);
				}
				return null;
			//Restore game response
			case GinRummyNetworkCommandConstants.RESTORE_GAME:
				return JsonUtility.FromJson<RestoreGameResponse>(message);
			
			//Available users response
			case GinRummyNetworkCommandConstants.INVITABLE_USER_LIST:
				return JsonUtility.FromJson<InvitableUserListResponse>(message);
			//Friend state change response
			case GinRummyNetworkCommandConstants.FRIEND_STATUS_CHANGED:
				return JsonUtility.FromJson<FriendStatusChangeResponse>(message);
			//Friendship Incoming response
			case GinRummyNetworkCommandConstants.INCOMING_FRIENDSHIP:
				return JsonUtility.FromJson<IncomingFriendshipResponse>(message);
			//Friendship Sent response
			case GinRummyNetworkCommandConstants.SENT_FRIENDSHIP:
				return JsonUtility.FromJson<SentFriendshipResponse>(message);
			//Remove friend response
			case GinRummyNetworkCommandConstants.REMOVE_FRIEND:
				return JsonUtility.FromJson<RemoveFriendResponse>(message);

			//Emoticon response
			case GinRummyNetworkCommandConstants.EMOTICON:
				return JsonUtility.FromJson<EmoticonResponse>(message);
			//Chat response
			case GinRummyNetworkCommandConstants.CHAT:
				return JsonUtility.FromJson<ChatResponse>(message);
			//Auto pick room response
			case GinRummyNetworkCommandConstants.AUTO_PICK_ROOM:
				return JsonUtility.FromJson<AutoPickRoomResponse>(message);
			//Get friends response
			case GinRummyNetworkCommandConstants.GET_FRIENDS:
				return JsonUtility.FromJson<GetFriendsResponse>(message);
			
			//Online friends response
			case GinRummyNetworkCommandConstants.GET_ONLINE_FRIENDS:
				return JsonUtility.FromJson<GetOnlineFriendsResponse>(message);
			//Opponent is ready to start response
			case GinRummyNetworkCommandConstants.OPPONENT_IS_READY_TO_START:
				return JsonUtility.FromJson<OpponentReadyToStartResponse>(message);
			//Join friend table response
			case GinRummyNetworkCommandConstants.JOIN_FRIEND_TABLE:
				return JsonUtility.FromJson<JoinFriendTableResponse>(message);

			//Play now response
			case GinRummyNetworkCommandConstants.PLAY_NOW:
				return JsonUtility.FromJson<PlayNowResponse>(message);

			//Quest Event Response
			case GinRummyNetworkCommandConstants.QUEST_EVENT:
				// These response types come from other namespaces. The dispatch cast for each code
				// names the same fully qualified type.
				return JsonUtility.FromJson<net.fendenor.ginrummy.wheeloffortune.QuestEventResponse>(message);

			//Quest Event Spin Response
			case GinRummyNetworkCommandConstants.QUEST_EVENT_SPIN:
				return JsonUtility.FromJson<net.fendenor.ginrummy.wheeloffortune.QuestEventSpinResponse>(message);

			//Quest Info Response
			case GinRummyNetworkCommandConstants.QUEST_INFO:
				return JsonUtility.FromJson<net.fendenor.ginrummy.wheeloffortune.QuestInfoResponse>(message);
				
			//Tournament Join Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_JOIN:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentJoinResponse>(message);

			//Tournament Start Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_START:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentStartResponse>(message);

			//Tournament Cancel Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_CANCEL:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentCancelResponse>(message);

			//Tournament Leave Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_LEAVE:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentLeaveResponse>(message);


			//Tournament Info Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_INFO:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentInfoResponse>(message);

			//Tournament Chance To Continue Response 
			case GinRummyNetworkCommandConstants.TOURNAMENT_CHANCE_TO_CONTINUE:
				// Unlike its neighbours, this type resolves through the using directives. The
				// dispatch case must cast to this same type.
				return JsonUtility.FromJson<TournamentChanceToContinueResponse>(message);

			//Tournament user agreement 
			case GinRummyNetworkCommandConstants.TOURNAMENT_USER_AGREEMENT:
				// Deserialized as the base type; DispatchResponse passes it on without a cast.
				return JsonUtility.FromJson<GinRummyResponse>(message);	
			
			//Tournament Play Now Cancel Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_PLAY_NOW_CANCEL:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentPlayNowCancelResponse>(message);

			//Tournament Claim Gift Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_CLAIM_GIFT:
				// The type name here is TournamentClaimedGift, not a ...Response name, and the
				// dispatch cast for this code must use the same type.
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentClaimedGift>(message);

			//Tournament Continue Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_CONTINUE:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentContinueResponse>(message);

			//Tournament Play Now Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_PLAY_NOW:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentPlayNowResponse>(message);

			//Tournament Friend List Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_FRIEND:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentFriendResponse>(message);

			//Tournament Started Response
			case GinRummyNetworkCommandConstants.TOURNAMENT_STARTED:
				return JsonUtility.FromJson<net.fendenor.ginrummy.tournament.TournamentStartedResponse>(message);

			//Chest Open Response
			case GinRummyNetworkCommandConstants.CHEST_OPEN:
				return JsonUtility.FromJson<ChestOpenResponse>(message);

			//Chest Update Response
			case GinRummyNetworkCommandConstants.CHEST_UPDATE:
				return JsonUtility.FromJson<ChestUpdateResponse>(message);

			//Chest Activate Response
			case GinRummyNetworkCommandConstants.CHEST_ACTIVATE:
				return JsonUtility.FromJson<ChestActivateResponse>(message);

			//Chest Info Response
			case GinRummyNetworkCommandConstants.CHEST_INFO:
				return JsonUtility.FromJson<ChestInfoResponse>(message);

			//Chest Won Response
			case GinRummyNetworkCommandConstants.CHEST_WON:
				return JsonUtility.FromJson<ChestWonResponse>(message);
				
			// Inbox Message Threads Response
			case GinRummyNetworkCommandConstants.INBOX_MESSAGE_THREADS:
				return JsonUtility.FromJson<InboxMessageThreadsResponse>(message);

			// Inbox Message Thread Content Response
			case GinRummyNetworkCommandConstants.INBOX_MESSAGE_THREAD_CONTENT:
				return JsonUtility.FromJson<InboxMessageThreadContentResponse>(message);

			// Inbox Posted Message Response
			case GinRummyNetworkCommandConstants.INBOX_MESSAGE_RECEIVE:
				return JsonUtility.FromJson<InboxMessageReceiveResponse>(message);
				
			// Inbox Message Count Response
			case GinRummyNetworkCommandConstants.INBOX_MESSAGE_COUNT:
				return JsonUtility.FromJson<InboxMessageCountResponse>(message);

			// Gift Get All Response
			case GinRummyNetworkCommandConstants.GIFT_GET_ALL:
				// Gift and win streak types are referenced by full namespace, both here and in the
				// matching casts in DispatchResponse.
				return JsonUtility.FromJson<Wellezo.GinRummyPlus.Gifts.GiftGetAllResponse>(message);

			// Gift Gained Response
			case GinRummyNetworkCommandConstants.GIFT_GAINED:
				return JsonUtility.FromJson<Wellezo.GinRummyPlus.Gifts.GiftGainedResponse>(message);

			// Gift Send Response
			case GinRummyNetworkCommandConstants.GIFT_SEND:
				return JsonUtility.FromJson<Wellezo.GinRummyPlus.Gifts.GiftSendResponse>(message);

			// Gift Received Response
			case GinRummyNetworkCommandConstants.GIFT_RECEIVED:
				return JsonUtility.FromJson<Wellezo.GinRummyPlus.Gifts.GiftReceivedResponse>(message);

			//Win Streak Show Recover Response
			case GinRummyNetworkCommandConstants.WIN_STREAK_SHOW_RECOVER:
				return JsonUtility.FromJson<Wellezo.GinRummyPlus.WinStreakShowRecoverResponse>(message);
				
			//Win Streak Recover Response
			case GinRummyNetworkCommandConstants.WIN_STREAK_RECOVER:
				return JsonUtility.FromJson<Wellezo.GinRummyPlus.WinStreakRecoverResponse>(message);
				
			//Win Streak Update Response
			case GinRummyNetworkCommandConstants.WIN_STREAK_DATA_UPDATE:
				return JsonUtility.FromJson<Wellezo.GinRummyPlus.WinStreakDataUpdateResponse>(message);

			// Codes with no case end here as null. They have still been logged above.
			default:
				return null;
			}
		}

		/// <summary>
		/// Decides how much of a frame to log. A linear scan of
		/// GinRummyConstants.FILTERED_NETWORK_MESSAGES looks for the command. A listed command logs
		/// only "Receive: filtered command " plus its number; any other command logs the full
		/// message text.
		/// </summary>
		private void LogResponse(string message, int command)
		{
			for (int i = 0; i < GinRummyConstants.FILTERED_NETWORK_MESSAGES.Length; i++)
			{
				if (GinRummyConstants.FILTERED_NETWORK_MESSAGES[i] == command)
				{
					// Returning here keeps the full message out of the log for a filtered command.
					logger.I("Receive: filtered command " + command);
					return;
				}
			} 
			logger.I("Receive: " + message);

		}

		/// <summary>
		/// Sends a response built by GenerateResponse to its signal. The switch reads the command
		/// field set by JSON deserialization, not a fresh regex match. Each case casts to the type
		/// GenerateResponse produced for that code. Codes with no case fall through with no signal
		/// and no log line.
		/// </summary>
		public void DispatchResponse (Response res)
		{
			// Everything inside this try is covered by the single catch below: the cast to
			// GinRummyResponse, the per-case casts and each signal's Dispatch call. A failing
			// frame is logged and dropped, and nothing is thrown to the caller.
			try
			{
				// A null res passes this cast but fails on ocRes.command and ends in the catch. A
				// Response that is not a GinRummyResponse throws InvalidCastException here.
				GinRummyResponse ocRes = (GinRummyResponse) res;
				switch(ocRes.command)
				{
				//Login Response
				case GinRummyNetworkCommandConstants.LOGIN:
					// If GenerateResponse and this switch disagree on the type for a code, a cast
					// like this one throws InvalidCastException and the signal is not fired.
					loginResponseSignal.Dispatch((LoginResponse) ocRes);
					break;
				//Join table response
				case GinRummyNetworkCommandConstants.JOIN_TABLE:
					joinTableResponseSignal.Dispatch((JoinTableResponse) ocRes);
					break;
				//Leave table response
				case GinRummyNetworkCommandConstants.LEAVE_TABLE:
					leaveTableResponseSignal.Dispatch((LeaveTableResponse) ocRes);
					break;
				//Start game response
				case GinRummyNetworkCommandConstants.START_GAME:
					startGameResponseSignal.Dispatch((StartGameResponse) ocRes);
					break;
				//Pass response
				case GinRummyNetworkCommandConstants.PASS:
					passResponseSignal.Dispatch((PassResponse) ocRes);
					break;
				//Play response
				case GinRummyNetworkCommandConstants.PLAY:
					playResponseSignal.Dispatch((PlayResponse) ocRes);
					break;
				//Turn change response
				case GinRummyNetworkCommandConstants.TURN_CHANGE:
					turnChangeResponseSignal.Dispatch((TurnChangeResponse) ocRes);
					break;
				//User info change response
				case GinRummyNetworkCommandConstants.USER_INFO_CHANGE:
					userInfoChangeResponseSignal.Dispatch((UserInfoChangeResponse) ocRes);
					break;
				//Round finish response
				case GinRummyNetworkCommandConstants.ROUND_FINISH:
					roundFinishResponseSignal.Dispatch((RoundFinishResponse) ocRes);
					break;
				//Invite user response
				case GinRummyNetworkCommandConstants.INVITE_USER:
					inviteUserResponseSignal.Dispatch((InviteUserResponse) ocRes);
					break;
				//User left response
				case GinRummyNetworkCommandConstants.USER_LEFT:
					userLeftResponseSignal.Dispatch((UserLeftResponse) ocRes);
					break;
				//User joined response
				case GinRummyNetworkCommandConstants.USER_JOINED:
					userJoinedResponseSignal.Dispatch((UserJoinedResponse) ocRes);
					break;
				//End game response
				case GinRummyNetworkCommandConstants.END_GAME:
					endGameResponseSignal.Dispatch((EndGameResponse) ocRes);
					break;
				//Deck finish response
				case GinRummyNetworkCommandConstants.DECK_FINISH:
					deckFinishResponseSignal.Dispatch((DeckFinishResponse) ocRes);
					break;
				//Feedback response
				case GinRummyNetworkCommandConstants.FEEDBACK:
					feedbackResponseSignal.Dispatch((FeedbackResponse) ocRes);
					break;

				//Join room response
				case GinRummyNetworkCommandConstants.CONNECT_ROOM:
					// CONNECT_ROOM goes to the join room signal, matching the JoinRoomResponse
					// built for that code.
					joinRoomResponseSignal.Dispatch((JoinRoomResponse)ocRes);
					break;
				//Create table response
				case GinRummyNetworkCommandConstants.CREATE_TABLE:
					createTableResponseSignal.Dispatch((CreateTableResponse)ocRes);
					break;
				//Time bonus response
				case GinRummyNetworkCommandConstants.TIME_BONUS:
					timeBonusResponseSignal.Dispatch((TimeBonusResponse)ocRes);
					break;
				//User profile response
				case GinRummyNetworkCommandConstants.USER_PROFILE:
					userProfileResponseSignal.Dispatch((UserProfileResponse)ocRes);
					break;
				//Second connection response
				case GinRummyNetworkCommandConstants.SECOND_CONNECTION:
					// Fired with no data; the parsed object is not passed on.
					userSecondConnectionSignal.Dispatch();
					break;
				//Inbox response
				case GinRummyNetworkCommandConstants.INBOX:
					inboxResponseSignal.Dispatch((InboxResponse) ocRes);
					break;
				//Inbox count response
				case GinRummyNetworkCommandConstants.INBOX_COUNT:
					inboxCountResponseSignal.Dispatch((InboxCountResponse) ocRes);
					break;
				//Restart message response
				case GinRummyNetworkCommandConstants.RESTART_MESSAGE:
					// This compares exact types rather than using is or as. A
					// PreparedHandResponse, which GenerateResponse also returns under this code,
					// is dropped here without a signal. A subclass of RestartMessageResponse would
					// be dropped the same way.
					if(ocRes.GetType().Equals(typeof(RestartMessageResponse)))
					{
						restartMessageResponseSignal.Dispatch((RestartMessageResponse) ocRes);
					}
					break;
				//Restore game response
				case GinRummyNetworkCommandConstants.RESTORE_GAME:
					restoreGameResponseSignal.Dispatch((RestoreGameResponse) ocRes);
					break;
				
				//Available users response
				case GinRummyNetworkCommandConstants.INVITABLE_USER_LIST:
					invitableUserListResponseSignal.Dispatch((InvitableUserListResponse) ocRes);
					break;
				//Friend state change response
				case GinRummyNetworkCommandConstants.FRIEND_STATUS_CHANGED:
					friendStatusChangeResponseSignal.Dispatch((FriendStatusChangeResponse) ocRes);
					break;
				//Friendship Incoming response
				case GinRummyNetworkCommandConstants.INCOMING_FRIENDSHIP:
					incomingFriendshipResponseSignal.Dispatch((IncomingFriendshipResponse) ocRes);
					break;
				//Friendship Sent response
				case GinRummyNetworkCommandConstants.SENT_FRIENDSHIP:
					sentFriendshipResponseSignal.Dispatch((SentFriendshipResponse) ocRes);
					break;
				//Remove friend response
				case GinRummyNetworkCommandConstants.REMOVE_FRIEND:
					removeFriendResponseSignal.Dispatch((RemoveFriendResponse) ocRes);
					break;

				//Emoticon response
				case GinRummyNetworkCommandConstants.EMOTICON:
					emoticonResponseSignal.Dispatch((EmoticonResponse) ocRes);
					break;
				//Chat response
				case GinRummyNetworkCommandConstants.CHAT:
					chatResponseSignal.Dispatch((ChatResponse) ocRes);
					break;
				//Auto pick room response
				case GinRummyNetworkCommandConstants.AUTO_PICK_ROOM:
					autoPickRoomResponseSignal.Dispatch((AutoPickRoomResponse)ocRes);
					break;
				//Get friends response
				case GinRummyNetworkCommandConstants.GET_FRIENDS:
					getFriendsResponseSignal.Dispatch((GetFriendsResponse) ocRes);
					break;

				//Online friends response
				case GinRummyNetworkCommandConstants.GET_ONLINE_FRIENDS:
					getOnlineFriendsResponseSignal.Dispatch((GetOnlineFriendsResponse)ocRes);
					break;
				//Opponent is ready to start response
				case GinRummyNetworkCommandConstants.OPPONENT_IS_READY_TO_START:
					opponentReadyToStartResponseSignal.Dispatch((OpponentReadyToStartResponse)ocRes);
					break;
				//Join friend table response
				case GinRummyNetworkCommandConstants.JOIN_FRIEND_TABLE:
					joinFriendTableResponseSignal.Dispatch((JoinFriendTableResponse)ocRes);
					break;
				//Play now response
				case GinRummyNetworkCommandConstants.PLAY_NOW:
					playNowResponseSignal.Dispatch((PlayNowResponse)ocRes);
					break;
				
				//Quest Event Response
				case GinRummyNetworkCommandConstants.QUEST_EVENT:
					questEventResponseSignal.Dispatch((net.fendenor.ginrummy.wheeloffortune.QuestEventResponse)ocRes);
					break;

				//Quest Event Spin Response
				case GinRummyNetworkCommandConstants.QUEST_EVENT_SPIN:
					questEventSpinResponseSignal.Dispatch((net.fendenor.ginrummy.wheeloffortune.QuestEventSpinResponse)ocRes);
					break;

				//Quest Info Response
				case GinRummyNetworkCommandConstants.QUEST_INFO:
					questInfoResponseSignal.Dispatch((net.fendenor.ginrummy.wheeloffortune.QuestInfoResponse)ocRes);
					break;
				
				//Tournament Join Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_JOIN:
					TournamentJoinResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentJoinResponse)ocRes);
					break;

				//Tournament Start Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_START:
					TournamentStartResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentStartResponse)ocRes);
					break;

				//Tournament Cancel Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_CANCEL:
					TournamentCancelResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentCancelResponse)ocRes);
					break;

				//Tournament Leave Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_LEAVE:
					TournamentLeaveResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentLeaveResponse)ocRes);
					break;

				//Tournament Info Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_INFO:
					TournamentInfoResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentInfoResponse)ocRes);
					break;
				
				//Tournament Chance To Continue Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_CHANCE_TO_CONTINUE:
					TournamentChanceToContinueResponseSignal.Dispatch((TournamentChanceToContinueResponse)ocRes);
					break;
					
				//Tournament user agreement
				case GinRummyNetworkCommandConstants.TOURNAMENT_USER_AGREEMENT:
					// Passed as the base GinRummyResponse with no cast, matching how
					// GenerateResponse deserialized it.
					UserAgreementResponseSignal.Dispatch(ocRes);
					break;

				//Tournament Play Now Cancel Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_PLAY_NOW_CANCEL:
					TournamentPlayNowCancelResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentPlayNowCancelResponse)ocRes);
					break;
					
				//Tournament Claimed Gift Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_CLAIM_GIFT:
					// The cast target is TournamentClaimedGift, the same type GenerateResponse
					// builds for this code.
					TournamentClaimGiftResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentClaimedGift)ocRes);
					break;

				//Tournament Continue Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_CONTINUE:
					TournamentContinueResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentContinueResponse)ocRes);
					break;

				//Tournament Play Now Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_PLAY_NOW:
					TournamentPlayNowResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentPlayNowResponse)ocRes);
					break;

				//Tournament Friend List Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_FRIEND:
					TournamentFriendResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentFriendResponse)ocRes);
					break;

				//Tournament Started Response
				case GinRummyNetworkCommandConstants.TOURNAMENT_STARTED:
					TournamentStartedResponseSignal.Dispatch((net.fendenor.ginrummy.tournament.TournamentStartedResponse)ocRes);
					break;

				//Chest Open Response
				case GinRummyNetworkCommandConstants.CHEST_OPEN:
					ChestOpenResponseSignal.Dispatch((ChestOpenResponse)ocRes);
					break;

				//Chest Update Response
				case GinRummyNetworkCommandConstants.CHEST_UPDATE:
					ChestUpdateResponseSignal.Dispatch((ChestUpdateResponse)ocRes);
					break;

				//Chest Activate Response
				case GinRummyNetworkCommandConstants.CHEST_ACTIVATE:
					ChestActivateResponseSignal.Dispatch((ChestActivateResponse)ocRes);
					break;

				//Chest Info Response
				case GinRummyNetworkCommandConstants.CHEST_INFO:
					ChestInfoResponseSignal.Dispatch((ChestInfoResponse)ocRes);
					break;

				//Chest Won Response
				case GinRummyNetworkCommandConstants.CHEST_WON:
					ChestWonResponseSignal.Dispatch((ChestWonResponse)ocRes);
					break;

				// Inbox Message Threads Response
				case GinRummyNetworkCommandConstants.INBOX_MESSAGE_THREADS:
					InboxMessageThreadsResponseSignal.Dispatch((InboxMessageThreadsResponse)ocRes);
					break;

				// Inbox Message Thread Content Response
				case GinRummyNetworkCommandConstants.INBOX_MESSAGE_THREAD_CONTENT:
					InboxMessageThreadContentResponseSignal.Dispatch((InboxMessageThreadContentResponse)ocRes);
					break;

				// Inbox Posted Message Response
				case GinRummyNetworkCommandConstants.INBOX_MESSAGE_RECEIVE:
					InboxMessageReceiveResponseSignal.Dispatch((InboxMessageReceiveResponse)ocRes);
					break;

				// Inbox Message Count Response
				case GinRummyNetworkCommandConstants.INBOX_MESSAGE_COUNT:
					InboxMessageCountResponseSignal.Dispatch((InboxMessageCountResponse)ocRes);
					break;

				// Gift Get All Response
				case GinRummyNetworkCommandConstants.GIFT_GET_ALL:
					GiftGetAllResponseSignal.Dispatch((Wellezo.GinRummyPlus.Gifts.GiftGetAllResponse)ocRes);
					break;

				// Gift Gained Response
				case GinRummyNetworkCommandConstants.GIFT_GAINED:
					GiftGainedResponseSignal.Dispatch((Wellezo.GinRummyPlus.Gifts.GiftGainedResponse)ocRes);
					break;

				// Gift Send Response
				case GinRummyNetworkCommandConstants.GIFT_SEND:
					GiftSendResponseSignal.Dispatch((Wellezo.GinRummyPlus.Gifts.GiftSendResponse)ocRes);
					break;

				// Gift Received Response
				case GinRummyNetworkCommandConstants.GIFT_RECEIVED:
						GiftReceivedResponseSignal.Dispatch((Wellezo.GinRummyPlus.Gifts.GiftReceivedResponse)ocRes);
					break;
					
				//Win Streak Show Recover Response
				case GinRummyNetworkCommandConstants.WIN_STREAK_SHOW_RECOVER:
						WinStreakShowRecoverResponseSignal.Dispatch((Wellezo.GinRummyPlus.WinStreakShowRecoverResponse)ocRes);
					break;
					
				//Win Streak Recover Response
				case GinRummyNetworkCommandConstants.WIN_STREAK_RECOVER:
						WinStreakRecoverResponseSignal.Dispatch((Wellezo.GinRummyPlus.WinStreakRecoverResponse)ocRes);
					break;
				//Win Streak Update Response
				case GinRummyNetworkCommandConstants.WIN_STREAK_DATA_UPDATE:
						WinStreakDataUpdateResponseSignal.Dispatch((Wellezo.GinRummyPlus.WinStreakDataUpdateResponse)ocRes);
					break;

				}
			}
			catch(Exception e)
			{
				// Logs the response's ToString, the exception message and the stack trace, then
				// reports the same details to Crashlytics as a custom exception. The exception is
				// not rethrown, so the caller continues with the next frame.
				logger.E("Exception: Failed to dispatch signal for " + res +" \n" + e.Message + e.StackTrace);
				Fabric.Crashlytics.Crashlytics.RecordCustomException(e.Message, "Failed to dispatch signal for " + res + "\n" + e.StackTrace, e.StackTrace);
			}
			
		}
	}
	
	/// <summary>
	/// A plain data holder that Unity's JsonUtility can fill. The class is [Serializable] and its
	/// fields are public, so JSON keys must match the field names exactly to be read.
	/// </summary>
	[System.Serializable]
	public class Room
	{
		//User info section
		public uint users;
		
		//Quick join table parameter  section
		public ushort roomId; 
		/// <summary>
		/// roomId above is a ushort, so only values from 0 to 65535 fit in it.
		/// </summary>
		public string name;
		/// <summary>
		/// The bet and entry amounts are long, so they can hold values beyond the int range.
		/// </summary>
		public long maxBet;
		public long minBet;
		public long minEntry; 
		/// <summary>
		/// The uint fields cannot hold negative values.
		/// </summary>
		public uint maxEntryMultiplier;
		public uint minLevelForMultiplier;
	}
}
