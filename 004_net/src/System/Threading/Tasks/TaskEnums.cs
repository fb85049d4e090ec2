/*
 * Task continuation flags and task lifecycle states.
 */
namespace System.Threading.Tasks
{
	[Flags]
	public enum TaskContinuationOptions
	{
		None = 0,
		PreferFairness = 1,
		LongRunning = 2,
		AttachedToParent = 4,
		NotOnRanToCompletion = 65536,
		NotOnFaulted = 131072,
		NotOnCanceled = 262144,
		/// <summary>
		/// Equals NotOnFaulted | NotOnCanceled (131072 + 262144); the other two Only values
		/// likewise combine the two Not flags they exclude.
		/// </summary>
		OnlyOnRanToCompletion = 393216,
		OnlyOnFaulted = 327680,
		OnlyOnCanceled = 196608,
		ExecuteSynchronously = 524288
	}

	public enum TaskStatus
	{
		Canceled = 0,
		Created = 1,
		Faulted = 2,
		RanToCompletion = 3,
		Running = 4,
		WaitingForActivation = 5,
		WaitingForChildrenToComplete = 6,
		WaitingToRun = 7
	}
}
