using System.Security.Cryptography;

namespace Library.SelveTor.Portable.Utils.PennyBlack
{
    /// <summary>
    /// The barcoded stamps' video token is shipped encrypted, with a key that is hidden from the
    /// reader of this code. No decoder and no key are written here, so every request for the token
    /// fails as "no token", and the player stops where it needs one.
    /// </summary>
    public static class PBTokenDecryption
    {
        public static string Decrypt(string encryptedMediaContentKeyId)
        {
            throw new CryptographicException("No video token: the media key's decryption is not part of this build.");
        }
    }
}
