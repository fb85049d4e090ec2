/*
 * Declares one method that returns the pointer position as a Vector3.
 */
using UnityEngine;
namespace net.fendenor.ginrummy
{
    public interface IUserInput
    {
        Vector3 mousePosition();
    }
}
