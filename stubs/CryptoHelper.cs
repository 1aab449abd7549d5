// Stand-in for the maker's Bratevik.PublicKeyEncryption library (CryptoHelper): OpenPGP text encryption
// to a public key and decryption with the secret key named by the PgpSecretKey and PgpSecretKeyPassPhrase settings.
using Org.BouncyCastle.Bcpg.OpenPgp;
using PgpCore;
using System;
using System.Configuration;
using System.IO;
using System.Text;

namespace Bratevik.PublicKeyEncryption
{
    public static class CryptoHelper
    {
        /// <summary>
        /// Encrypts the text to the armored public key.
        /// </summary>
        public static string EncryptPGPInput(string plainText, string publicKey, bool armor, bool withIntegrityCheck, bool compress)
        {
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(plainText)))
            using (var output = new MemoryStream())
            {
                OpenPgp.Encrypt(input, output, new EncryptionKeys(publicKey).EncryptionKey, armor, withIntegrityCheck, compress, "message");
                return armor ? Encoding.ASCII.GetString(output.ToArray()) : Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Decrypts an armored message with the configured secret key.
        /// </summary>
        public static string DecryptPgpCipherText(string cipherText)
        {
            var keyFile = ConfigurationManager.AppSettings["PgpSecretKey"];
            if (string.IsNullOrEmpty(keyFile))
                throw new InvalidOperationException("The PgpSecretKey setting names no secret key file.");

            using (var keyStream = PgpUtilities.GetDecoderStream(File.OpenRead(keyFile)))
            using (var input = new MemoryStream(Encoding.ASCII.GetBytes(cipherText)))
            {
                var passPhrase = (ConfigurationManager.AppSettings["PgpSecretKeyPassPhrase"] ?? "").ToCharArray();
                return Encoding.UTF8.GetString(OpenPgp.Decrypt(input, new PgpSecretKeyRingBundle(keyStream), passPhrase));
            }
        }
    }
}
