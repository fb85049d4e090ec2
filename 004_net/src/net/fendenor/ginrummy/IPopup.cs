/*
 * Declares a popup with a priority, a modal flag, a name and scene handles. It can be activated
 * and deactivated, and it receives back presses through IBackButtonHandler.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public interface IPopup : IBackButtonHandler
    {
        PopupPriorty Priority { get; set; }
        bool IsModal { get; set; }
        string Name { get; }
        GameObject GameObject { get; }
        Transform Transform { get; }
        void Activate();
        void Deactivate();
    }
}
