/*
 * Computes an MD5 checksum of an object. ToByteArray serializes it with BinaryFormatter into a
 * memory buffer, one shared MD5 instance hashes the bytes, and each of the 16 hash bytes becomes
 * two uppercase hex digits.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class ObjectUtil
{
    private static MD5 md5 = MD5.Create();

    public static string GetChecksum(this object obj)
    {
        var hash = md5.ComputeHash(ToByteArray(obj));
        var sb = new StringBuilder();
        foreach (var b in hash)
        {
            sb.Append(b.ToString("X2"));
        }

        return sb.ToString();
    }

    private static byte[] ToByteArray(object obj)
    {
        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        using (var ms = new MemoryStream())
        {
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }
    }
}
