/*
 * Base for screens that ScreenManager moves the camera to. Each supplies a camera position and
 * Euler rotation, gets Will callbacks when a switch starts and Did callbacks when it ends or is
 * completed early.
 */
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace net.fendenor.gaminglib.navigation
{
    public abstract class ScreenView : View
    {
        private IDictionary<string, object> _parameters;

        public IDictionary<string, object> parameters
        {
            set { _parameters = value; }
        }

        /// <summary>
        /// Returns default(T) for a null key, no parameters or a missing key. A stored value of
        /// another type throws InvalidCastException, e.g. an int read as long.
        /// </summary>
        protected T getParameter<T>(string key)
        {
            T result = default(T);

            if (key == null || _parameters == null)
            {
                return result;
            }

            object parameter = null;
            if (_parameters.TryGetValue(key, out parameter))
            {
                result = (T) parameter;
            }

            return result;
        }

        public virtual bool HandleBackButtonPress()
        {
            return false;
        }

        public abstract Vector3 Position { get; }
        public abstract Vector3 Rotation { get; }

        public abstract void ScreenWillAppear();
        public abstract void ScreenDidAppear();
        public abstract void ScreenWillDisappear();
        public abstract void ScreenDidDisappear();
    }
}
