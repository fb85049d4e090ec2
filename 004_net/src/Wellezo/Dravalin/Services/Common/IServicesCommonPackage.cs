/*
 * Disposable bundle exposing the services settings and the service client.
 */
using System;
using Wellezo.Core.Net;
using Wellezo.Core.Platform;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Common
{
    public interface IServicesCommonPackage : IDisposable
    {
        /// <summary>
        /// Only getters are declared, so callers cannot swap the settings or the client through
        /// this interface.
        /// </summary>
        ServicesSettings Settings { get; }
        ServiceClientBase Client { get; }
    }
}
