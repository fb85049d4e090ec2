/*
 * A disposable with no state, whose factory returns a new instance and whose disposal releases
 * nothing.
 */
using System;

using Wellezo.Core.Util;
using Wellezo.Core.ErrorHandling;


namespace Wellezo.Metrics.Analytics
{
	internal class AutoTrack :   IDisposable
	{
		public AutoTrack()
		{
		}

		internal static AutoTrack Create(AnalyticsServiceBase service) 
		{
			return new AutoTrack();
		}

		public  void Dispose()		 {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual  void Dispose(bool disposing)		 {}
	}
}
