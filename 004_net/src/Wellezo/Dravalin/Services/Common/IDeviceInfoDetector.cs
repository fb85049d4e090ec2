/*
 * Obsolete device information source. ClientId here resolves to Core.Util.ClientId through the
 * using directive, not to Core.Platform.ClientId.
 */
using System;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    [Obsolete("Use Core.Platform.DeviceInfo class instead")]
    public interface IDeviceInfoDetector
    {
        ClientId ClientId { get; }
        string OperatingSystem { get; }
        string DeviceModel { get; }
        string DeviceUniqueIdentifier { get; }
    }
}
