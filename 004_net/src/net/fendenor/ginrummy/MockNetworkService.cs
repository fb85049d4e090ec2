/*
 * Replays a scripted socket conversation for integration tests. TestMessages holds the script in
 * order, and Start walks through it as a coroutine. At each request entry it waits until the game
 * calls Send with that command, then sends every response entry that follows up to the next
 * request, each after its own delay. Responses are turned into bytes and run through
 * responseFactory as if the server had sent them, so TestMessages and responseFactory must both be
 * set before Start runs. Connect and Disconnect only raise the socket state signal.
 */
using System;
using net.fendenor.gaminglib.http;
using strange.extensions.signal.impl;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.logger;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using System.Text;
using net.fendenor.gaminglib.encryption;
using net.fendenor.gaminglib.util;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace net.fendenor.ginrummy
{
	public class MockNetworkService : INetworkService
	{
		[Inject]
		public SocketStateChangeSignal socketStateChangeSignal { get; set;}

		[Inject]
		public SocketDisconnectedSignal socketDisconnectedSignal { get; set; }

		[Inject]
		public ICoroutineRunner CoroutineRunner { get; set; }


		[Inject]
		public IPeakLogger logger { get; set;}

		#region INetworkService implementation
		public Queue<TestMessage> TestMessages { get; set; }
		private readonly List<int> recentRequests = new List<int>();

		public IEnumerator Start() {
			// Clearing drops sends recorded before this run so they cannot satisfy its waits.
			recentRequests.Clear();
			while(TestMessages.Count > 0) {
				TestMessage message = TestMessages.Dequeue();
				// Response entries placed before the first request are dequeued here without being
				// sent.
				if(message.IsRequest) {
					yield return this.WaitForRequest(message.Command);
					List<TestMessage> nonRequestMessages = TakeAllNonRequestMessages(TestMessages);
					// The chain runs the batch in script order and inserts a delay before each
					// response that has one. For example, entries with delays 0 and 1.5 send the
					// first at once and the second after a delay of 1.5.
					CoroutineChain chain = CoroutineChain.StartChain(this.CoroutineRunner);
					foreach(TestMessage nonRequestMessage in nonRequestMessages) {
						if(nonRequestMessage.Delay > 0) {
							chain.Delay(nonRequestMessage.Delay);
						}
						chain.Add(SendMessageCoroutine(nonRequestMessage));
					}
					yield return chain.StartCoroutine();
				}
			}
		}

		private IEnumerator SendMessageCoroutine(TestMessage message) {
			SendMessage(message);
			yield return null;
		}

		private IEnumerator WaitForRequest(int testMessageCommand) {
			while(!recentRequests.Contains(testMessageCommand)) {
				yield return null;
			}
			// Only one occurrence is removed, so each send satisfies only one wait; a command
			// requested twice in the script needs two sends.
			recentRequests.Remove(testMessageCommand);
		}

		private List<TestMessage> TakeAllNonRequestMessages(Queue<TestMessage> testMessages) {
			List<TestMessage> nonRequestMessages = new List<TestMessage>();
			while(testMessages.Count > 0) {
				TestMessage peekMessage = testMessages.Peek();
				if(peekMessage.IsRequest) {
					break;
				}
				nonRequestMessages.Add(testMessages.Dequeue());
			}
			return nonRequestMessages;
		}

		private void SendMessage(TestMessage message) {
			byte[] message_bytes = Encoding.UTF8.GetBytes (message.Json);
			// Bytes for which the factory returns null are skipped without dispatching.
			GinRummyResponse response = (GinRummyResponse)responseFactory.GenerateResponse (message_bytes);
			if(response == null) {
				return;
			}
			this.responseFactory.DispatchResponse (response);
		}

		public bool serverSendEnable {
			get;
			set;
		}

		public bool serverReceiveEnable {
			get;
			set;
		}

		public SocketState connectionState {
			get;
			private set;
		}

		public IEncryption encryption {
			get;
			set;
		}

		public IResponseFactory responseFactory {
			get;
			set;
		}

		public void Send (Request request)
		{
			GinRummyRequest ginRummyRequest = request as GinRummyRequest;
			// Requests are only recorded by command for WaitForRequest; nothing is sent anywhere.
			recentRequests.Add(ginRummyRequest.command);
		}
			
		public byte[] ConvertRequestToByteArray (Request request)
		{
			throw new NotSupportedException ();
		}

		public void Connect (string host, int port, IPing pingDelegate, int timeout = 20000)
		{
			socketStateChangeSignal.Dispatch(SocketState.TCP_OPEN);
		}

		public void Disconnect ()
		{
			socketStateChangeSignal.Dispatch(SocketState.DISCONNECTED);
		}

		public void BackgroundDisconnect() {
			// no-op
		}
		#endregion
	}
}
