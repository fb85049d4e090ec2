/*
 * NetworkService encrypts each outgoing request and decrypts each server message through it.
 */
namespace net.fendenor.gaminglib.encryption {

    public interface IEncryption {
        byte[] Encrypt(byte[] data);
        byte[] Decrypt(byte[] data);
    }
}
