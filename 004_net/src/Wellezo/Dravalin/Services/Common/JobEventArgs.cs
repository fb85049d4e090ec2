/*
 * Event arguments typed by job, carrying no data of their own.
 */
using System;

namespace Wellezo.Dravalin.Services.Common
{
    public class JobEventArgs<TJob> : EventArgs
    {
    }
}
