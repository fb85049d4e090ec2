using System;

namespace net.fendenor.gaminglib.network {

    /// <summary>
    /// Base of every server message. receiveTime is when the message arrived; it is not part of
    /// the JSON.
    /// </summary>
    [Serializable]
    public abstract class Response {

        [NonSerialized]
        public DateTime receiveTime = DateTime.Now;

        public abstract bool isSuccess();
    }
}
