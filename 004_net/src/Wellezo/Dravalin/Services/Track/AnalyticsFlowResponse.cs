/*
 * Holds an analytics flow string and a sandbox flag, with value equality over both, a matching
 * hash and a readable ToString.
 */
using System;

namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Analytics flow response.
	/// </summary>
	[Obsolete("This class is redundant")]
	public class AnalyticsFlowResponse
	{
		public AnalyticsFlowResponse ()
		{
		}

		public string AnalyticsFlow { get; set; }
		public bool IsSandbox { get; set; }

		// equals
		public override bool Equals ( object obj )
		{
			if (obj == null || !(obj is AnalyticsFlowResponse))
				return false;

			var o = (AnalyticsFlowResponse)obj;
			// Strings compare by value, so two null flows count as equal.
			return this.AnalyticsFlow == o.AnalyticsFlow && this.IsSandbox == o.IsSandbox;
		}

		// hash code
		public override int GetHashCode ()
		{
			int output = 0;
			if (this.AnalyticsFlow != null)  {
				output = output ^ RotateBits(this.AnalyticsFlow.GetHashCode(), 2);
			}

			// A bool hashes to 1 or 0, so IsSandbox contributes 4 or 0 after the 2-bit rotation.
			output = output ^  RotateBits(IsSandbox.GetHashCode(), 2);
			return output;
		}

		private static int RotateBits ( int val, int count )
		{
			// & binds before |, so this rotates left by count: the bits pushed out at the top by
			// << are masked back in at the bottom, e.g. 0x40000001 becomes 0x5.
			return (val << count) | (val >> (32 - count)) & ((1 << count) - 1);
		}

		// toString
		public override string ToString ()
		{
			var sb = new System.Text.StringBuilder ();

			if ( AnalyticsFlow != null )
				sb.Append ( "AnalyticsFlow = " ).Append ( AnalyticsFlow );

			// The separator is written only when AnalyticsFlow was printed, e.g. a null flow with
			// IsSandbox true gives "IsSandbox = True".
			sb.Append ( sb.Length == 0 ? string.Empty : ", " )
				.Append ( "IsSandbox = " ).Append ( IsSandbox );

			return sb.ToString ();
		}
	}
}
