/*
 * Crown and flag accessories with their show toggles, plus a lucky_vegas_count field.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class UserAccessory
	{
		public string crown;
		public int lucky_vegas_count;
		public bool showCrown;
		public string flag;
		public bool showFlag;
	}
}
