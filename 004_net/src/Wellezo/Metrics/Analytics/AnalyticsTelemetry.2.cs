/*
 * Defines id wrappers for recorded events and code flows, an abstract telemetry sink that issues
 * them, and a wrapper that tracks asynchronous operations through that sink. WrapWithTelemetry
 * starts a code flow and a recorded event under the same method id, then attaches a callback to
 * the task. When the task finishes, FinishTelemetry ends the code flow with success or a failure
 * reason, and then ends the event. The sink's IsActive flag is read both when wrapping and when
 * finishing.
 */
using System;
using System.Threading.Tasks;

using Wellezo.Core.ErrorHandling;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Metrics.Analytics
{
	/// <summary>
	/// Equality, hashing and ordering all use only the wrapped unsigned Id.
	/// </summary>
	public struct RecordedEventId :   IComparable<RecordedEventId>, IEquatable<RecordedEventId>
	{
		internal readonly uint Id;

		internal RecordedEventId(uint id)
		{
			this.Id = id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is RecordedEventId) 
			{
				RecordedEventId otherId = (RecordedEventId)obj;
				return this.Id == otherId.Id;
			} 
			else
			{
				return false;
			}
		}

		public int CompareTo(RecordedEventId other)
		{
			// The subtraction is done in uint and then cast, so in an unchecked context 5 against
			// 3 gives 2, and 3 against 5 wraps to 4294967294, which casts to -2.
			return (int)(this.Id - other.Id);
		}

		public bool Equals(RecordedEventId other)
		{
			return this.Id == other.Id;
		}
	}

	/// <summary>
	/// Same shape as RecordedEventId, but a distinct type, so the compiler rejects a code-flow id
	/// where an event id is expected.
	/// </summary>
	public struct CodeFlowId :   IComparable<CodeFlowId>, IEquatable<CodeFlowId>
	{
		internal readonly uint Id;

		internal CodeFlowId(uint id)
		{
			this.Id = id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is CodeFlowId)
			{
				CodeFlowId otherId = (CodeFlowId)obj;
				return this.Id == otherId.Id;
			}
			else
			{
				return false;
			}
		}

		public int CompareTo(CodeFlowId other)
		{
			return (int)(this.Id - other.Id);
		}

		public bool Equals(CodeFlowId other)
		{
			return this.Id == other.Id;
		}
	}

	public abstract class AnalyticsTelemetryBase :   IDisposable
	{
		public abstract bool BeginRecordedEvent(string eventName, string eventUserData, out RecordedEventId eventId);

		/// <summary>
		/// The shorter overloads here and at OnRecordedEvent forward null user data, so subclasses
		/// implement only the full forms.
		/// </summary>
		public virtual bool BeginRecordedEvent(string eventName, out RecordedEventId eventId)
		{
			return BeginRecordedEvent(eventName, null, out eventId);
		}

		public abstract bool EndRecordedEvent(RecordedEventId eventId);

		public virtual bool OnRecordedEvent(string eventName, TimeSpan eventDuration)
		{
			return OnRecordedEvent(eventName, null, eventDuration);
		}

		public abstract bool OnRecordedEvent(string eventName, string eventUserData, TimeSpan eventDuration);

		public abstract bool BeginCodeFlow(string codeFlowName, string codeFlowUserData, out CodeFlowId codeFlowId);

		public abstract bool EndCodeFlowWithSuccess(CodeFlowId codeFlowId, string codeFlowSuccessInfo);

		public abstract bool EndCodeFlowWithFailure(CodeFlowId codeFlowId, string codeFlowErrorInfo);

		public abstract bool IsActive { get; }

		protected abstract void Dispose(bool disposing);

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class AnalyticsTelemetryWrapper
	{
		private readonly AnalyticsTelemetryBase analyticsTelemetry;
		private readonly string userData;

		/// <summary>
		/// The fields are set only when the NotNull check passes; the user data is attached to
		/// every code flow and event begun later.
		/// </summary>
		public AnalyticsTelemetryWrapper(AnalyticsTelemetryBase analyticsTelemetry, string telemetryUserData)
		{
			if (Preconditions.NotNull(analyticsTelemetry, "analyticsTelemetry"))
			{
				this.analyticsTelemetry = analyticsTelemetry;
				this.userData = telemetryUserData;
			}
		}

		private struct TelemetryData
		{
			public CodeFlowId CodeFlowId;
			public RecordedEventId RecordedEventId;
		}

		private TelemetryData BeginTelemetry(string methodId) {
			var telemetryData = new TelemetryData();
			this.analyticsTelemetry.BeginCodeFlow(methodId, this.userData, out telemetryData.CodeFlowId);
			this.analyticsTelemetry.BeginRecordedEvent(methodId, this.userData, out telemetryData.RecordedEventId);
			return telemetryData;
		}

		/// <summary>
		/// In every branch the code flow is ended first and the recorded event second; if IsActive
		/// has become false by now, neither is ended.
		/// </summary>
		private void FinishTelemetry<T>(Task<T> task, TelemetryData telemetryData) where T : Result
		{
			if (analyticsTelemetry.IsActive)
			{
				if (task.IsCompleted) 
				{
					if (task.IsFaulted)
					{
						analyticsTelemetry.EndCodeFlowWithFailure(telemetryData.CodeFlowId, "TaskFaulted");
					}
					else if (task.IsCanceled)
					{
						analyticsTelemetry.EndCodeFlowWithFailure(telemetryData.CodeFlowId, "TaskCanceled");
					}
					else
					{
						// Result is read only after the faulted and canceled cases are excluded,
						// so it returns a value instead of throwing.
						T result = task.Result;
						if (result.IsSuccessful)
						{
							analyticsTelemetry.EndCodeFlowWithSuccess(telemetryData.CodeFlowId, "success");
						}
						else
						{
							// A completed but unsuccessful Result records its error code as text
							// for the failure reason.
							analyticsTelemetry.EndCodeFlowWithFailure(telemetryData.CodeFlowId, result.ErrorInfo.Error.ToString());
						}
					}
				}
				else 
				{
					analyticsTelemetry.EndCodeFlowWithFailure(telemetryData.CodeFlowId, "TaskNotCompleted");
				}

				analyticsTelemetry.EndRecordedEvent(telemetryData.RecordedEventId);
			}
		}

		private Task<T> EndTelemetryWithCallback<T>(TelemetryData telemetryData, Task<T> task) where T : Result
		{
			// The lambda finishes telemetry and then returns the same finished task.
			return task.Callback((task2) => {
				this.FinishTelemetry(task2, telemetryData);
				return task2;
			});
		}

		public Task<T> WrapWithTelemetry<T>(string methodId, Task<T> task) where T : Result
		{
			if (analyticsTelemetry.IsActive)
			{
                TelemetryData telemetryData = BeginTelemetry(methodId);
				return this.EndTelemetryWithCallback(telemetryData, task);
			}

			else
			{
				return task;
			}
		}
		public Task WrapWithTelemetry(string methodId, Task task)
		{
			
			// The plain task is first mapped through CallbackOrForwardErrors to a Task<Result>
			// yielding Result.Success(), so the generic overload can classify it; the wrapped task
			// is returned, not the original.
			return this.WrapWithTelemetry(methodId, task.CallbackOrForwardErrors((task2) => Result.Success()));
		}
	}
}
