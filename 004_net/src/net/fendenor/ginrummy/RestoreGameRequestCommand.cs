/*
 * Asks the server to restore an ongoing game after a two second delay run on the coroutine runner.
 * The command is not retained, so it finishes before the request is sent.
 */
using System.Collections;
using UnityEngine;
using strange.extensions.command.impl;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
	public class RestoreGameRequestCommand : Command
    {
        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public ICoroutineRunner runner { get; set; }

        public override void Execute()
		{
		    runner.startCoroutine(SendRestoreRequestEnumerator());
		}

        private IEnumerator SendRestoreRequestEnumerator()
        {
            yield return new WaitForSeconds(2f);
            networkService.Send(new RestoreGameRequest());
        }
	}
}
