// Stand-in for PgpCore, which is not served here: OpenPGP encryption to a public key, handed on to BouncyCastle.
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Security;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PgpCore
{
    public class EncryptionKeys
    {
        /// <summary>
        /// Takes the first encryption key of an armored public key block.
        /// </summary>
        public EncryptionKeys(string publicKey)
        {
            using (var keyStream = PgpUtilities.GetDecoderStream(new MemoryStream(Encoding.ASCII.GetBytes(publicKey))))
            {
                EncryptionKey = new PgpPublicKeyRingBundle(keyStream).GetKeyRings()
                    .SelectMany(ring => ring.GetPublicKeys())
                    .First(key => key.IsEncryptionKey);
            }
        }

        public PgpPublicKey EncryptionKey { get; }
    }

    public class PGP
    {
        private readonly EncryptionKeys _encryptionKeys;

        public PGP(EncryptionKeys encryptionKeys)
        {
            _encryptionKeys = encryptionKeys;
        }

        /// <summary>
        /// Writes the input as a compressed literal file of that name, encrypted with AES-256 to the key.
        /// </summary>
        public Task EncryptStreamAsync(Stream inputStream, Stream outputStream, bool armor, bool withIntegrityCheck, string name)
        {
            // All the work is done synchronously and an already completed task is returned,
            // whereas PgpCore's method does its work asynchronously.
            OpenPgp.Encrypt(inputStream, outputStream, _encryptionKeys.EncryptionKey, armor, withIntegrityCheck, true, name);
            return Task.CompletedTask;
        }
    }

    internal static class OpenPgp
    {
        internal static void Encrypt(Stream input, Stream output, PgpPublicKey key, bool armor, bool withIntegrityCheck, bool compress, string name)
        {
            var target = armor ? new ArmoredOutputStream(output) : output;
            var encryptor = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes256, withIntegrityCheck, new SecureRandom());
            encryptor.AddMethod(key);
            using (var encrypted = encryptor.Open(target, new byte[1 << 16]))
            {
                var compressor = new PgpCompressedDataGenerator(compress ? CompressionAlgorithmTag.Zip : CompressionAlgorithmTag.Uncompressed);
                using (var compressed = compressor.Open(encrypted))
                using (var literal = new PgpLiteralDataGenerator().Open(compressed, PgpLiteralData.Binary, name, DateTime.UtcNow, new byte[1 << 16]))
                {
                    input.CopyTo(literal);
                }
            }
            if (armor)
                target.Dispose();
        }

        internal static byte[] Decrypt(Stream input, PgpSecretKeyRingBundle secretKeys, char[] passPhrase)
        {
            var factory = new PgpObjectFactory(PgpUtilities.GetDecoderStream(input));
            var first = factory.NextPgpObject();
            var list = first as PgpEncryptedDataList ?? (PgpEncryptedDataList)factory.NextPgpObject();
            var encrypted = list.GetEncryptedDataObjects().Cast<PgpPublicKeyEncryptedData>()
                .First(data => secretKeys.GetSecretKey(data.KeyId) != null);
            var privateKey = secretKeys.GetSecretKey(encrypted.KeyId).ExtractPrivateKey(passPhrase);

            var message = new PgpObjectFactory(encrypted.GetDataStream(privateKey)).NextPgpObject();
            if (message is PgpCompressedData compressedData)
                message = new PgpObjectFactory(compressedData.GetDataStream()).NextPgpObject();
            using (var plain = new MemoryStream())
            {
                ((PgpLiteralData)message).GetInputStream().CopyTo(plain);
                return plain.ToArray();
            }
        }
    }
}
