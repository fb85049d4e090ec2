/*
 * Join reply that exposes whether error_code equals 3, the insufficient-chips code.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class JoinFriendTableResponse : GinRummyResponse
	{
		private const int InsufficientChipsErrorCode = 3;

		public bool InsufficientChipsError
		{
			get { return error_code == InsufficientChipsErrorCode; }
		}
	}
}
