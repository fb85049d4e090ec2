/*
 * Sets the user model's second-connection flag; nothing in this command clears it.
 */
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy {
  public class UserSecondConnectionCommand : Command {

    #region Injections
    [Inject] public UserModel userModel { get; set; }
    #endregion

    public override void Execute() {
      userModel.isUserSecondConnection = true;
    }
  }
}
