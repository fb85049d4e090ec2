/*
 * Posts game events to Facebook through the injected IFacebookService. The Send methods build an
 * OpenGraphPost from ginRummyPlus, an Action verb, an Object noun and optional Key parameters,
 * then fire it with no callback; SendChipSendingPost is the exception and passes the caller's
 * callback. The Share methods go through ActAccordingToWritePermission. With the publish_actions
 * permission they send the post with an extra true argument and call back once the graph result
 * arrives. Without it they open FB.ShareLink with fixed text and a picture, and call back when the
 * share returns. Two values carry state between calls: the play-now timestamp and
 * userModel.isPermissionRequested.
 */
using System;
using System.Collections.Generic;
using strange.extensions.injector;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using Facebook.Unity;

namespace net.fendenor.ginrummy
{
    public class OpenGraphPostService
    {
        /// <summary>
        /// Verb constants for posts. Because this nested class is named Action, it hides
        /// System.Action inside OpenGraphPostService, which is why the callback parameters below
        /// are written as System.Action.
        /// </summary>
        public static class Action
        {
            public const string ACCEPT = "accept";
            public const string ADD = "add";
            public const string BE = "be";
            public const string BEAT = "beat";
            public const string COLLECT = "collect";
            public const string CREATE = "create";
            public const string GO = "go";
            public const string HAS = "has";
            public const string JOIN = "join";
            public const string KNOCK = "knock";
            public const string PLAY = "play";
            public const string PURCHASE = "purchase";
            public const string REACH = "reach";
            public const string SEND = "send";
        }
        
        /// <summary>
        /// Noun constants, each paired with an Action verb in a post. Inside this class the name
        /// Object refers to this nested class, not System.Object.
        /// </summary>
        public static class Object
        {
            public const string COINS = "coins";
            public const string DAILY_BONUS = "dailybonus";
            public const string FAN = "fan";
            public const string FRIEND = "friend";
            public const string BUDDY = "buddy";
            public const string GIFT = "gift";
            public const string GIN = "gin";
            public const string HAND = "hand";
            public const string LEVEL = "level";
            public const string MASTER = "master";
            public const string NOW = "now";
            public const string PIGGY_BANK = "piggybank";
            public const string PLAYER = "player";
            public const string ROOM = "room";
            public const string TABLE = "table";
            public const string TOUGH_RIVAL = "tough_rival";
            public const string UNDERCUT = "undercut";
        }

        /// <summary>
        /// Parameter names used as dictionary keys. Each method adds every key at most once,
        /// because Dictionary.Add throws on a duplicate key.
        /// </summary>
        public static class Key
        {
            public const string PIC = "pic";
            public const string LEVEL = "level";
            public const string LEVEL_NAME = "levelname";
            public const string REDIRECT_URL = "redirect_url";
            public const string OPPONENT_NAME = "opponent_name";
            public const string GAME_SCORE = "game_score";
            public const string FRIEND_NAME = "friend_name";
        }
        
        [Inject]
        public IFacebookService facebookService { get; set; }

        [Inject]
        public UserModel userModel { get; set; }        
        
        [Inject]
        public IPeakLogger peakLogger { get; set; }

        [Inject]
        public ProfilePictureUtil profilePictureUtil { get; set; }

        [Inject]
        public IUserInfo userInfo { get; set; }
                                                                            
        /// <summary>
        /// Passed as the first argument of every OpenGraphPost built here.
        /// </summary>
        private const string ginRummyPlus = "ginrummyplus";

        /// <summary>
        /// Format template for guest avatars; ShareForUser fills {0} with the guest picture index
        /// plus one.
        /// </summary>
        private const string guestImageUrl = "https://cdn.example/assets/img/guest_avatars/{0}.png";
        
        /// <summary>
        /// Time of the last play-now post. DateTime.MinValue means nothing has been sent by this
        /// instance yet, and SendPlayNowPost then posts without checking the interval.
        /// </summary>
        private DateTime previousPlayNowPostDate = DateTime.MinValue;

        public void SendDailyBonusPost()
        {
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.COLLECT, Object.DAILY_BONUS, null);
            facebookService.SendOpenGraphPost(post, null);
        }
        
        public void SendTimeBonusPost()
        {
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.COLLECT, Object.PIGGY_BANK, null);
            facebookService.SendOpenGraphPost(post, null);
        }
        
        public void SendPlayNowPost()
        {            
            // Limits play-now posts to one per 15 minutes. If the last post went out 10 minutes
            // ago, the method returns without posting; after 16 minutes it posts and restarts the
            // window. The timestamp is updated only after a post is actually sent.
            if (previousPlayNowPostDate > DateTime.MinValue)
            {
                double minutes = (DateTime.Now - previousPlayNowPostDate).TotalMinutes;
                
                if (minutes < 15) return;
            }

            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.PLAY, Object.NOW, null);
            facebookService.SendOpenGraphPost(post, null);

            previousPlayNowPostDate = DateTime.Now;
        }

        public void SendCreateTablePost()
        {
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.CREATE, Object.TABLE, null);
            facebookService.SendOpenGraphPost(post, null);
        }
        
        /// <summary>
        /// Unlike the other Send methods, this one passes the caller's OpenGraphCallback straight
        /// to facebookService, so the caller is told when the post completes.
        /// </summary>
        public void SendChipSendingPost(string uid, OpenGraphCallback openGraphCallback)
        {          
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The PIC parameter carries the uid exactly as given, not a picture address.
            parameters.Add(Key.PIC, uid);
            
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.SEND, Object.COINS, parameters);
            facebookService.SendOpenGraphPost(post, openGraphCallback);
        }
        
        public void SendChipAcceptingPost(string uid)
        {           
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.PIC, uid);
            
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.ACCEPT, Object.COINS, parameters);
            facebookService.SendOpenGraphPost(post, null);
        }

        public void SendLevelUpPost(string levelGroup, string level)
        {                        
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.LEVEL_NAME, levelGroup);
            parameters.Add(Key.LEVEL, level);
            
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.REACH, Object.LEVEL, parameters);
            facebookService.SendOpenGraphPost(post, null);
        }      
        
        public void SendGameWinPost(string uid)
        {                        
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.PIC, uid);
            
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.BEAT, Object.PLAYER, parameters);
            facebookService.SendOpenGraphPost(post, null);
        }

        public void SendUndercutPost()
        {
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.HAS, Object.UNDERCUT, null);
            facebookService.SendOpenGraphPost(post, null);
        }
        
        public void SendKnockPost()
        {
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.KNOCK, Object.HAND, null);
            facebookService.SendOpenGraphPost(post, null);
        }
        
        public void SendGinPost()
        {
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.GO, Object.GIN, null);
            facebookService.SendOpenGraphPost(post, null);
        }

        public void SendAddBuddyPost(string friendName, string uid)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.PIC, uid);
            parameters.Add(Key.FRIEND_NAME, friendName);
            
            OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.ADD, Object.BUDDY, parameters);
            facebookService.SendOpenGraphPost(post, null);
        }

        /// <summary>
        /// The parameters are built before the permission check so the granted branch can capture
        /// them; the fallback branch ignores them and uses redirectUrl directly. callback must not
        /// be null, because both branches invoke it without a check.
        /// </summary>
        public void ShareDailyBonusPost(string redirectUrl, System.Action callback)
        {                        
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.REDIRECT_URL, redirectUrl);

            ActAccordingToWritePermission(delegate ()
                                          {                                               
                                              // The trailing true argument appears only on this
                                              // permission-granted path of the Share methods; the
                                              // plain Send methods never pass it.
                                              OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.COLLECT, Object.DAILY_BONUS, parameters, true);
                                              SendOpenGraphPost(post, callback);
                                          },
                                          delegate ()
                                          {
                                              // Fallback when publishing is not permitted. new Uri
                                              // throws UriFormatException if redirectUrl is not an
                                              // absolute URI, and callback runs whatever the share
                                              // result is.
                                              FB.ShareLink(new Uri(redirectUrl), "First 5 Clickers Get 1.000 Coins", "Please Comment 'thanks' or LIKE to let them know you clicked.",
                                                           new Uri("http://cdn.example/assets/img/feed/dailybonus1.png"), delegate (IShareResult result) { callback(); });
                                          });                        
        }

        public void ShareLevelUpPost(string level, string redirectUrl, System.Action callback)
        {                        
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.LEVEL, level);
            parameters.Add(Key.REDIRECT_URL, redirectUrl);

            ActAccordingToWritePermission(delegate ()
                                          {                                           
                                              OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.REACH, Object.LEVEL, parameters, true);
                                              SendOpenGraphPost(post, callback);
                                          },
                                          delegate ()
                                          {
                                              // The level string is joined straight onto the title
                                              // text. The picture and the wording differ for each
                                              // kind of share.
                                              FB.ShareLink(new Uri(redirectUrl), "Yay, I reached level" + level + "!",
                                                           "Click here to follow my progress & get FREE Coins in Gin Rummy Plus!", new Uri("https://cdn.example/assets/img/opengraph/reach_level.png"),
                                                           delegate (IShareResult result) { callback(); });
                                          });
        }

        public void ShareAddFriendPost(string uid, string friendName, string redirectUrl, System.Action callback)
        {                        
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.PIC, uid);
            parameters.Add(Key.FRIEND_NAME, friendName);
            parameters.Add(Key.REDIRECT_URL, redirectUrl);

            ActAccordingToWritePermission(delegate ()
                                          {
                                              OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.ADD, Object.BUDDY, parameters, true);
                                              SendOpenGraphPost(post, callback);
                                          },
                                          delegate ()
                                          {
                                              // This share needs the friend's picture, which
                                              // ShareForUser may look up asynchronously. So the
                                              // share call is wrapped in a delegate that receives
                                              // the picture URL once it is known.
                                              System.Action<string> wallpost = delegate (string pictureUrl)
                                                                               {
                                                                                   FB.ShareLink(new Uri(redirectUrl), "I got a New Friend!", "I just came together with " + friendName + " at the table. CLICK to come and meet with us.",
                                                                                                new Uri(pictureUrl), delegate (IShareResult result) { callback(); });
                                                                               };

                                              ShareForUser(uid, wallpost);
                                          });
        }

        /// <summary>
        /// Follows the same pattern as ShareAddFriendPost. The opponent name and score go both into
        /// the post parameters and into the fallback description.
        /// </summary>
        public void ShareThoughRivalPost(string uid, string opponentName, string gameScore, string redirectUrl, System.Action callback)
        {                        
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.PIC, uid);
            parameters.Add(Key.OPPONENT_NAME, opponentName);
            parameters.Add(Key.GAME_SCORE, gameScore);
            parameters.Add(Key.REDIRECT_URL, redirectUrl);
            
            ActAccordingToWritePermission(delegate ()
                                          {                                              
                                              OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.BEAT, Object.TOUGH_RIVAL, parameters, true);
                                              SendOpenGraphPost(post, callback);
                                          },
                                          delegate ()
                                          {
                                              // The description is built before the picture
                                              // lookup, so the delegate only captures the finished
                                              // text.
                                              string description = "I just beat " + opponentName + " by " + gameScore + ".Join me & get FREE Coins now!";

                                              System.Action<string> wallpost = delegate (string pictureUrl)
                                                                               {
                                                                                   FB.ShareLink(new Uri(redirectUrl), "Who is Next?", description, new Uri(pictureUrl),
                                                                                                delegate (IShareResult result)
                                                                                                {
                                                                                                    callback();
                                                                                                });
                                                                               };
                                              ShareForUser(uid, wallpost);
                                          });
        }

        /// <summary>
        /// Resolves a picture URL for uid and hands it to wallpost. uid must be a decimal integer
        /// string, because Convert.ToInt64 throws FormatException otherwise. For guests, as decided
        /// by IsGuest from the numeric id, a fixed avatar is chosen and wallpost runs at once. For
        /// everyone else the picture comes from facebookService, so wallpost may run later.
        /// </summary>
        private void ShareForUser(string uid, System.Action<string> wallpost)
        {
            long nonStringUid = Convert.ToInt64(uid);
            
            if (userInfo.IsGuest(nonStringUid))
            {
                long guestUserPicture = profilePictureUtil.GetGuestUserPictureIndex(nonStringUid);
                // The index is shifted by one before formatting: an index of 0 selects avatar 1,
                // and an index of 3 selects avatar 4.
                guestUserPicture++;
                
                string pictureUrl = string.Format(guestImageUrl, guestUserPicture);
                wallpost(pictureUrl);
            }
            else
            {
                UserPictureUrlCallback getUserPictureUrlCallback = delegate (string pictureUrl)
                                                                   {
                                                                       wallpost(pictureUrl);
                                                                   };

                // Asks for a 256 by 256 picture; wallpost runs only when the service answers with
                // a URL.
                facebookService.GetDirectUserPictureUrl(uid, getUserPictureUrlCallback, null, 256f, 256f);
            }
        }

        public void ShareWinByGinPost(string redirectUrl, System.Action callback)
        {                       
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.REDIRECT_URL, redirectUrl);

            ActAccordingToWritePermission(delegate ()
                                          {                                              
                                              OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.GO, Object.GIN, parameters, true);
                                              SendOpenGraphPost(post, callback);
                                          },
                                          delegate ()
                                          {
                                              FB.ShareLink(new Uri(redirectUrl), "First 5 Clickers Get 100 Coins!", "Catch me if you can or just CLICK to follow my progress.",
                                                           new Uri("https://cdn.example/assets/img/opengraph/go_gin.png"), delegate (IShareResult result) { callback(); });
                                          });
        }

        public void ShareWinByKnockPost(string redirectUrl, System.Action callback)
        {                        
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(Key.REDIRECT_URL, redirectUrl);

            ActAccordingToWritePermission(delegate ()
                                          {                                              
                                              OpenGraphPost post = new OpenGraphPost(ginRummyPlus, Action.KNOCK, Object.HAND, parameters, true);
                                              SendOpenGraphPost(post, callback);
                                          },
                                          delegate ()
                                          {
                                              FB.ShareLink(new Uri(redirectUrl), "First 5 Clickers Get 100 Coins!", "Catch me if you can or just CLICK to follow my progress.",
                                                           new Uri("https://cdn.example/assets/img/opengraph/knock_hand.png"), delegate (IShareResult result) { callback(); });
                                          });
        }

        /// <summary>
        /// Wraps the parameterless callback as a graph callback and ignores the IGraphResult, so
        /// callback runs whether the post succeeded or failed. A null callback would throw when the
        /// result arrives.
        /// </summary>
        private void SendOpenGraphPost(OpenGraphPost post, System.Action callback)
        {
            facebookService.SendOpenGraphPost(post, delegate (IGraphResult result) { callback(); });
        }

        /// <summary>
        /// Chooses between the two share paths. If permission is already granted, permissionGranted
        /// runs at once. If it is missing but has been requested before, permissionDenied runs at
        /// once, so the user is asked at most once while userModel keeps the flag. Otherwise
        /// WriteLogin asks for permission, and the grant is checked again in its success callback.
        /// </summary>
        private void ActAccordingToWritePermission(LoginSuccessCallback permissionGranted, System.Action permissionDenied)
        {
            peakLogger.D("Checking for WritePermission...");
            if (facebookService.IsPermissionGranted("publish_actions"))
            {
                peakLogger.D("Permission already granted.");
                permissionGranted();
            }
            else if (userModel.isPermissionRequested)
            {
                peakLogger.D("Permission already requested before.");
                permissionDenied();
            }
            else
            {
                peakLogger.D("Don't have write permission. Asking for permission...");
                // If WriteLogin reports an error, only a log line is written and neither delegate
                // runs, so the Share caller's callback is not invoked on that path.
                facebookService.WriteLogin(delegate ()
                                           {
                                               if (facebookService.IsPermissionGranted("publish_actions"))
                                               {
                                                   peakLogger.D("Permission request complete: Granted.");
                                                   permissionGranted();
                                               }
                                               else
                                               {
                                                   peakLogger.D("Permission request complete: Denied.");
                                                   permissionDenied();
                                               }
                                           }, delegate (FacebookError error)
                                              {
                                                  peakLogger.I("Error occured during WritePermission request. ErrorText: " + error.errorText);
                                              });
                // The flag is set right after the request starts, not inside its callbacks. A
                // second Share call made while the login is still pending therefore takes the
                // denied branch.
                userModel.isPermissionRequested = true;
            }
        }
    }
}
