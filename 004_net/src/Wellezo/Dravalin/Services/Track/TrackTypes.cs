/*
 * Enumerations for track call arguments, plus extension methods that turn each value into its
 * lowercase string form and parse a gender string back. Each StringValue switches over every
 * declared member. An undeclared value, such as a cast integer, falls to the default branch, which
 * reports through Preconditions.True(false, ...) and, if that returns, yields an empty string.
 */
using System;
using Wellezo.Core.ErrorHandling;

namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Members are numbered from 0, so default(Gender) is Male, not Unknown.
	/// </summary>
	public enum Gender
	{
		Male,
		Female,
		Unknown
	};

	public enum NumFriendsMetric
	{
		NumNeighbor,
		NumSnFriends,
		NumFriendsWithApp,
		NumNonFriendNeighbors
	};

	public enum AppFriendAction
	{
		Add,
		Remove
	};

	public enum PerfMetric
	{
		Api,
		Fps,
		Bandwidth,
		MemUsage,
		Transition,
		Request,
		Load,
		Error,
		Timing
	};

	/// <summary>
	/// Values are positional from 0; StringValue maps by member, so its text does not depend on
	/// these numbers.
	/// </summary>
	public enum Provider
	{
		Android,
		Att,
		FbCredits,
		GameCard,
		GlobalCollect,
		Itunes,
		Offerpal,
		Paymentech,
		PaypalEco,
		Sprint,
		Tmobile
	};

	public enum GoodsType
	{
		Consumable,
		Durable
	};

	public enum GoodsSubtype
	{
		/// <summary>
		/// Null is an ordinary member; StringValue turns it into the text "null", not a null
		/// reference.
		/// </summary>
		Null,
		Perpetual
	};

	public static class TrackEnums
	{
		public static string StringValue ( this Gender gender )
		{
			switch ( gender )
			{
				case Gender.Male   : return "male";
				case Gender.Female : return "female";
				case Gender.Unknown: return "unknown";
				default: Preconditions.True ( false, "gender not defined: {0}", gender ); break;
			}
			// Reached only when the default branch's precondition call returns instead of
			// throwing.
			return string.Empty;
		}

		/// <summary>
		/// Case-insensitive match of "male" or "female". Anything else, including null, empty or
		/// "unknown", maps to Unknown, so every StringValue output parses back to the same member.
		/// </summary>
		public static Gender StringToGender ( string value )
		{
			if ( string.Equals ( value, "male", StringComparison.OrdinalIgnoreCase ) ) {
				return Gender.Male;
			} else if ( string.Equals ( value, "female", StringComparison.OrdinalIgnoreCase ) ) {
				return Gender.Female;
			}
			return Gender.Unknown;
		}

		public static string StringValue ( this NumFriendsMetric metric )
		{
			switch ( metric )
			{
				// Multi-word members become snake_case, e.g. NumSnFriends gives "num_sn_friends".
				case NumFriendsMetric.NumNeighbor          : return "num_neighbor";
				case NumFriendsMetric.NumSnFriends         : return "num_sn_friends";
				case NumFriendsMetric.NumFriendsWithApp    : return "num_friends_with_app";
				case NumFriendsMetric.NumNonFriendNeighbors: return "num_non_friend_neighbors";
				default: Preconditions.True ( false, "num friends metric not defined: {0}", metric ); break;
			}
			return string.Empty;
		}

		public static string StringValue ( this AppFriendAction action )
		{
			switch ( action )
			{
				case AppFriendAction.Add   : return "add";
				case AppFriendAction.Remove: return "remove";
				default: Preconditions.True ( false, "app friend action not defined: {0}", action ); break;
			}
			return string.Empty;
		}

		public static string StringValue ( this PerfMetric metric )
		{
			switch ( metric )
			{
				case PerfMetric.Api       : return "api";
				case PerfMetric.Fps       : return "fps";
				case PerfMetric.Bandwidth : return "bandwidth";
				// MemUsage becomes "mem_usage"; the other members here are single words and map to
				// their plain lowercase name.
				case PerfMetric.MemUsage  : return "mem_usage";
				case PerfMetric.Transition: return "transition";
				case PerfMetric.Request   : return "request";
				case PerfMetric.Load      : return "load";
				case PerfMetric.Error     : return "error";
				case PerfMetric.Timing    : return "timing";
				default: Preconditions.True ( false, "perf metric not defined: {0}", metric ); break;
			}
			return string.Empty;
		}

		public static string StringValue ( this Provider provider )
		{
			switch ( provider )
			{
				case Provider.Android       : return "android";
				case Provider.Att           : return "att";
				// FbCredits, GameCard, GlobalCollect and PaypalEco follow the same snake_case
				// rule.
				case Provider.FbCredits     : return "fb_credits";
				case Provider.GameCard      : return "game_card";
				case Provider.GlobalCollect : return "global_collect";
				case Provider.Itunes        : return "itunes";
				case Provider.Offerpal      : return "offerpal";
				case Provider.Paymentech    : return "paymentech";
				case Provider.PaypalEco     : return "paypal_eco";
				case Provider.Sprint        : return "sprint";
				case Provider.Tmobile       : return "tmobile";
				default: Preconditions.True ( false, "provider not defined: {0}", provider ); break;
			}
			return string.Empty;
		}

		public static string StringValue ( this GoodsType goodsType )
		{
			switch ( goodsType )
			{
				case GoodsType.Consumable : return "consumable";
				case GoodsType.Durable    : return "durable";
				default: Preconditions.True ( false, "goods type not defined: {0}", goodsType ); break;
			}
			return string.Empty;
		}

		public static string StringValue ( this GoodsSubtype goodsSubtype )
		{
			switch ( goodsSubtype )
			{
				case GoodsSubtype.Null     : return "null";
				case GoodsSubtype.Perpetual: return "perpetual";
				default: Preconditions.True ( false, "goods subtype not defined: {0}", goodsSubtype ); break;
			}
			return string.Empty;
		}
	}
}
