/*
 * Splits a run of items into numbered groups: it reads a "current:count" pair from a string, and
 * GetRange turns a total into the inclusive index span of the current group.
 */
using System;
using System.Text.RegularExpressions;

namespace UnityTest
{
	public class TestGroup
	{
		public readonly int numberOfGroups = 1;
		public readonly int currentGroup = 1;

		public TestGroup(string groupString)
		{
			if(groupString == null)
			{
				return;
			}

			// Takes the first digits:digits match, current group first; null or unmatched text
			// keeps 1:1.
			var m = new Regex(@"(\d+):(\d+)").Match(groupString);
			if (m.Success)
			{
				currentGroup = int.Parse(m.Groups[1].Value);
				numberOfGroups = int.Parse(m.Groups[2].Value);
			}
		}

		public TestGroup.Range GetRange(int total)
		{
			// Integer division: total 10 in 3 groups gives size 3, so group 2 spans 3..5 and the
			// last group takes 6..9.
			int groupSize = total/numberOfGroups;
			int start = (currentGroup - 1)*groupSize;
			int end = start + groupSize - 1;
			if (currentGroup == numberOfGroups)
			{
				end = total - 1;
			}

			return new TestGroup.Range(start, end);
		}

		public static TestGroup Default()
		{
			return new TestGroup("1:1");
		}

		public override string ToString()
		{
			return string.Format("currentGroup={0} numberOfGroups={1}", currentGroup, numberOfGroups);
		}

		public class Range
		{
			public readonly int start;
			public readonly int end;

			public Range(int start, int end)
			{
				this.start = start;
				this.end = end;
			}

			public override string ToString()
			{
				return string.Format("Range [{0} to {1}]", start, end);
			}
		}
	}
}
