/*
 * Event arguments for web requests, carrying no data of their own.
 */
using System;

namespace Wellezo.Core.Net
{
    public class WebRequestEventArgs : EventArgs
    {
    }
}
