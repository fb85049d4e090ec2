/*
 * Serializes the request's fields to JSON with Unity's JsonUtility and returns it either as text
 * or as UTF-8 bytes.
 */
namespace net.fendenor.gaminglib.network {
public abstract class Request {

    protected Request() {

    }

    public virtual byte[] ConvertToByteArray() {
        var stringData = UnityEngine.JsonUtility.ToJson(this);
        var buffer = System.Text.Encoding.UTF8.GetBytes(stringData);
        return buffer;
    }

    public virtual string ConvertToString() {
        var stringData = UnityEngine.JsonUtility.ToJson(this);
        return stringData;
    }
}
}
