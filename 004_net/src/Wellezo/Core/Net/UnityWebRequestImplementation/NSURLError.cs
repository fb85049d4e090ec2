/*
 * Error codes matching the NSURLError values of Apple's Foundation framework. They are negative
 * ints, which lets a raw platform code be cast straight to a member.
 */
namespace Wellezo.Core.Net.UnityWebRequestImplementation
{
    public enum NSURLError
    {
        /// <summary>
        /// NSURLErrorUnknown is -1. Every member is negative, so default(NSURLError), which is 0,
        /// matches no member.
        /// </summary>
        NSURLErrorUnknown = -1,
        /// <summary>
        /// Cancelled stands apart at -999, below the -1000 block.
        /// </summary>
        NSURLErrorCancelled = -999,
        NSURLErrorBadURL = -1000,
        /// <summary>
        /// The -1000 range covers URL, host, DNS, redirect and response problems.
        /// </summary>
        NSURLErrorTimedOut = -1001,
        NSURLErrorUnsupportedURL = -1002,
        NSURLErrorCannotFindHost = -1003,
        NSURLErrorCannotConnectToHost = -1004,
        NSURLErrorNetworkConnectionLost = -1005,
        NSURLErrorDNSLookupFailed = -1006,
        NSURLErrorHTTPTooManyRedirects = -1007,
        NSURLErrorResourceUnavailable = -1008,
        NSURLErrorNotConnectedToInternet = -1009,
        NSURLErrorRedirectToNonExistentLocation = -1010,
        NSURLErrorBadServerResponse = -1011,
        NSURLErrorUserCancelledAuthentication = -1012,
        NSURLErrorUserAuthenticationRequired = -1013,
        NSURLErrorZeroByteResource = -1014,
        /// <summary>
        /// The -1100 range covers local file errors.
        /// </summary>
        NSURLErrorFileDoesNotExist = -1100,
        NSURLErrorFileIsDirectory = -1101,
        NSURLErrorNoPermissionsToReadFile = -1102,
        /// <summary>
        /// The -1200 range covers secure connection and certificate failures.
        /// </summary>
        NSURLErrorSecureConnectionFailed = -1200,
        NSURLErrorServerCertificateHasBadDate = -1201,
        NSURLErrorServerCertificateUntrusted = -1202,
        NSURLErrorServerCertificateHasUnknownRoot = -1203,
        NSURLErrorServerCertificateNotYetValid = -1204,
        NSURLErrorClientCertificateRejected = -1205,
        NSURLErrorCannotLoadFromNetwork = -2000,
        /// <summary>
        /// The -3000 range covers download file handling and decoding.
        /// </summary>
        NSURLErrorCannotCreateFile = -3000,
        NSURLErrorCannotOpenFile = -3001,
        NSURLErrorCannotCloseFile = -3002,
        NSURLErrorCannotWriteToFile = -3003,
        NSURLErrorCannotRemoveFile = -3004,
        NSURLErrorCannotMoveFile = -3005,
        NSURLErrorDownloadDecodingFailedMidStream = -3006,
        /// <summary>
        /// This type is separate from the WWWImplementation enum of the same name; the two share
        /// values but converting between them needs an int cast.
        /// </summary>
        NSURLErrorDownloadDecodingFailedToComplete = -3007
    }
}
