/*
 * Sends the injected user-agreement request unchanged through the network service. The command
 * holds no state of its own, and its constructor does nothing.
 */
using net.fendenor.gaminglib.network;

using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class UserAgreementRequestCommand : Command
    {
        public UserAgreementRequestCommand()
        {
        }

        #region implemented abstract members of Command

        [Inject]
        public UserAgreementRequest userAgreementRequest{ get; set; }

        [Inject]
        public INetworkService networkService { get; set;  }

        public override void Execute()
        {
            networkService.Send(userAgreementRequest);
        }
        #endregion
    }
}
