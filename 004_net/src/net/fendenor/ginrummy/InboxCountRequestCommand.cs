/*
 * Sends an inbox count request unless the stored ServerRestartTime preference falls within the
 * last 60 seconds of the current time. When there is no stored preference, the request is always
 * sent.
 */
using strange.extensions.command.impl;
using System;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class InboxCountRequestCommand : Command
    {
        [Inject]
        public net.fendenor.gaminglib.network.INetworkService networkService { get; set; }

        public override void Execute()
        {
            if (PlayerPrefs.HasKey("ServerRestartTime"))
            {
                double serverRestartTime = 0;
                string serverRestartTimeStr = PlayerPrefs.GetString("ServerRestartTime");
                // An unparseable string leaves 0, which makes the difference hugely negative, so
                // the request is sent.
                double.TryParse(serverRestartTimeStr, out serverRestartTime);

                // The current time is local time in seconds since DateTime.MinValue. For example,
                // a stored value 30 below now gives -30 and no request, and one 90 below now gives
                // -90 and a request. A value above now also sends.
                double now = (DateTime.Now.Subtract(DateTime.MinValue)).TotalSeconds;
                double secondsSinceRestartTime = serverRestartTime - now;
                if (secondsSinceRestartTime > 0 || secondsSinceRestartTime < -60)
                    networkService.Send(new InboxCountRequest());
            }
            else
            {
                networkService.Send(new InboxCountRequest());
            }
        }
    }
}
