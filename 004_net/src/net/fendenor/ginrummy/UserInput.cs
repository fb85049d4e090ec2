/*
 * Returns Unity's current mouse position in screen pixels through the IUserInput interface.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class UserInput : IUserInput
    {
        public Vector3 mousePosition() {
            return Input.mousePosition;
        }
    }
}
