/*
 * Base class for screens that ScreenManager shows. Subclasses give the camera pose and lifecycle
 * hooks, and read values passed to SwitchScreen through getParameter.
 */
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.gaminglib.navigation
{
	public abstract class ScreenView : View
	{
		private IDictionary<string, object> _parameters;

		public IDictionary<string, object> parameters { 
			set { _parameters = value; } 
		}

		protected ScreenView ()
		{

		}

		/// <summary>
		/// Returns default(T) for a null key, no parameters, or a missing key. A value of another
		/// type makes the cast throw.
		/// </summary>
		protected T getParameter<T> (string key)
		{
			var t = default(T);
			if (key == null || _parameters == null) {
				return t;
			}
			object parameter = null;
			if (_parameters.TryGetValue (key, out parameter)) {
				t = (T)parameter;
			}
			return t;
		}

		public abstract Vector3 Position { get; }

		public abstract Vector3 Rotation { get; }

		public abstract void ScreenWillAppear ();

		public abstract void ScreenDidAppear ();

		public abstract void ScreenWillDisappear ();

		public abstract void ScreenDidDisappear ();

		/// <summary>
		/// Returns false unless a screen overrides it.
		/// </summary>
		public virtual bool HandleBackButtonPress()
		{
			return false;
		}
	}
}
