/*
 * Supplies the local current time through IUnityDateTime.
 */
using System;

namespace net.fendenor.ginrummy
{
	public class UnityDateTime : IUnityDateTime
	{
		public DateTime GetDateTimeNow ()
		{
			return DateTime.Now;
		}
	}
}
