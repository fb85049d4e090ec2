/*
 * Replaces real pointer input in tests: mousePosition returns whatever was last assigned to
 * MockPosition, which starts as the zero vector.
 */
using UnityEngine;


namespace net.fendenor.ginrummy
{
	public class MockUserInput : IUserInput
	{
		private Vector3 mockPosition;
		public MockUserInput ()
		{
			
		}
		#region IUserInput implementation

		public Vector3 MockPosition { 
			set {
				this.mockPosition = value;
			}
			get {
				return this.mockPosition;
			}
		}

		public Vector3 mousePosition ()
		{
			return this.mockPosition;
		}

		#endregion
	}
}
