/*
 * Timestamped record of one message, holding its JSON text, TestMessageType and command number.
 * The pause and resume factory methods create markers with null JSON and command 0. batch is not
 * set by the constructor, so it stays false unless assigned.
 */
namespace net.fendenor.ginrummy {
    public class Message {
        public long time;
        public string json;
        public TestMessageType type;
        public int command;
        public bool batch;

        public Message(long time, string json, TestMessageType type, int command) {
            this.time = time;
            this.json = json;
            this.type = type;
            this.command = command;
        }

        public static Message ApplicationPaused(long time) {
            return new Message(time, null, TestMessageType.ApplicationPaused, 0);
        }

        public static Message ApplicationResumed(long time) {
            return new Message(time, null, TestMessageType.ApplicationResumed, 0);
        }

        public bool IsRequest() {
            return type == TestMessageType.Request;
        }

        /// <summary>
        /// Only a Socket message with command 1 counts as a socket connection.
        /// </summary>
        public bool IsSocketConnection() {
            return type == TestMessageType.Socket && command == 1;
        }

        public override string ToString() {
            return string.Format("[Message] {0} {1} {2} {3}", type, command, time, json);
        }
    }
}
