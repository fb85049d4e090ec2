/*
 * Keeps a stack of back-button handlers on the camera. Handlers are appended when they register.
 * On each Escape press, Update sends the press only to the most recently registered handler, so
 * the topmost screen consumes it.
 */
using System.Collections.Generic;
using net.fendenor.gaminglib.logger;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [RequireComponent(typeof(Camera))]
    [DisallowMultipleComponent]
    public class BackButtonManager : View
    {
        [Inject] public IPeakLogger logger { set; get; }

        private readonly LinkedList<IBackButtonHandler> _handlers = new LinkedList<IBackButtonHandler>();

        public void Register(IBackButtonHandler handler)
        {
            _handlers.AddLast(handler);
        }

        public void Unregister(IBackButtonHandler handler)
        {
            // LinkedList.Remove drops the first matching entry and ignores a handler that is not
            // in the list.
            _handlers.Remove(handler);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && _handlers.Count > 0)
            {
                // The last registered handler wins. A null entry comes from a BackButtonHandler
                // whose GameObject lacks an IBackButtonHandler; that press is dropped with a
                // warning.
                IBackButtonHandler handler = _handlers.Last.Value;
                if (handler == null)
                {
                    logger.W("Monobehaviours that have a BackButtonHandler component must implement IBackButtonHandler interface.");
                    return;
                }

                handler.HandleBackButton();
                logger.I("Back button handled by " + handler);
            }
        }

        public LinkedList<IBackButtonHandler>.Enumerator GetHandlers()
        {
            return _handlers.GetEnumerator();
        }
    }
}
