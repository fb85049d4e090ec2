/*
 * Turns a recorded log file, one line at a time, into the ordered queue of request and response
 * entries that MockNetworkService replays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace net.fendenor.ginrummy
{
	public class PeakLogParser
	{
		/// <summary>
		/// A line is a request when it starts with "request", or contains "REQUEST" anywhere,
		/// followed by whitespace and digits. For example, "request 12 join" gives command 12.
		/// </summary>
		private static readonly Regex REQUEST_REGEX = new Regex(@"(^request|REQUEST)\s+([0-9]+).*");
		private static readonly Regex RESPONSE_REGEX = new Regex(@"((^[0-9]+(\.[0-9]+)?)(\s*))?({.*)");
		public PeakLogParser ()
		{
		}
		public Queue<TestMessage> Parse(string path) {
			StreamReader reader = new StreamReader(path);
			string line;
			Queue<TestMessage> messages = new Queue<TestMessage>();
			while((line = reader.ReadLine()) != null) {
				TestMessage message = this.ParseLine(line);
				if(message != null) {
					messages.Enqueue(message);
				}
			}
			reader.Close();
			return messages;
		}
		public TestMessage ParseLine(string line) {
			// Blank lines and lines starting with # produce no entry.
			if(string.IsNullOrEmpty(line) || line.StartsWith("#")) {
				return null;
			}
			Match match = REQUEST_REGEX.Match(line);
			if(match.Success) {
				return TestMessage.CreateRequest(int.Parse(match.Groups[2].Value));
			}
			// Otherwise the line is a response if it has an optional leading number and JSON
			// starting at the first brace. For example, "1.5 {...}" gives delay 1.5, and a line
			// with no leading number gives delay 0.
			match = RESPONSE_REGEX.Match(line);
			if(match.Success) {
				string delay = match.Groups[1].Value;
				float delayValue = string.IsNullOrEmpty(delay) ? 0f : float.Parse(delay, CultureInfo.InvariantCulture);
				string message = match.Groups[5].Value;
				return TestMessage.CreateResponse(message, delayValue);
			}
			return null;
		}
	}
}
