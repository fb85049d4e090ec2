/*
 * Failure kinds; StringHelper maps unknown numbers to UnknownError.
 */
namespace BillingUnityLibraries.helpers {
	public enum ErrorCode {
		UnknownError,
		UserCancelled,
		BillingNotAvailable
	}
}
