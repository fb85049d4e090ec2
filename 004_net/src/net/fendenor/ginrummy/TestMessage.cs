/*
 * One entry of a replay script. A request carries the command the game must send; a response
 * carries the JSON to deliver and the delay before it. The factory methods set Type, which
 * IsRequest and IsSocketState read.
 */
using System;

namespace net.fendenor.ginrummy
{
	public class TestMessage
	{
		public String Json { get; set; }
		public float Delay { get; set; }
		public TestMessageType Type { get; set; }
		public int Command { get; set; }
		public bool IsRequest {
			get {
				return this.Type == TestMessageType.Request;
			}
		}

		public bool IsSocketState {
			get {
				return this.Type == TestMessageType.Socket;
			}
		}

		public TestMessage () {
		}

		public static TestMessage CreateRequest(int command) {
			TestMessage message = new TestMessage() { Command = command, Type = TestMessageType.Request };
			return message;
		}

		public static TestMessage CreateResponse(string json, float delay) {
			TestMessage message = new TestMessage () {Json = json, Delay = delay, Type = TestMessageType.Response};
			return message;
		}
	}
}
