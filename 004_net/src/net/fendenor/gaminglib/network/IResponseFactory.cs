namespace net.fendenor.gaminglib.network {

    /// <summary>
    /// Turns one whole server message (plain UTF-8 JSON) into a response, and hands a response to
    /// its listeners. GenerateResponse returns null for messages that produce nothing to dispatch.
    /// </summary>
    public interface IResponseFactory {
        Response GenerateResponse(byte[] data);
        void DispatchResponse(Response response);
    }
}
