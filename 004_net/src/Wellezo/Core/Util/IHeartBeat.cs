/*
 * Disposable source that raises a parameterless HeartBeat event.
 */
using System;

namespace Wellezo.Core.Util
{
    public interface IHeartBeat : IDisposable
    {
        event Action HeartBeat;
    }
}
