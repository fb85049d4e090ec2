using System;


namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Interface a track package
	/// </summary>
	[Obsolete("Use TrackPackageBase instead.")]
	public interface ITrackPackage : IDisposable
	{
		/// <summary>
		/// Gets the underlying <see cref="Wellezo.Dravalin.Services.Track.TrackServiceBase"/>
		/// </summary>
		/// <value>The service.</value>
		TrackServiceBase Service { get; }

		/// <summary>
		/// Gets the underlying <see cref="Wellezo.Dravalin.Services.Track.BatchedTrackServiceBase"/>
		/// </summary>
		/// <value>The batched service.</value>
		BatchedTrackServiceBase BatchedService { get; }
	}
}
