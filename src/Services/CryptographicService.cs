/*
 * Provides string encryption for the service layer. Encrypt and Decrypt delegate to the nested
 * Cryptor, which runs DES over UTF-8 text and produces Base64 output, while the PGP methods
 * delegate to CryptoHelper. The static constructor reads the configuration once, and Cryptor turns
 * the pass phrase into the DES key bytes on every call. Encrypt and Decrypt reverse each other
 * only when both run with the same pass phrase and IV.
 */
using Bratevik.PublicKeyEncryption;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Configuration;

namespace Bratevik.WebApi.Services
{
    public class CryptographicService : ICryptographicService
    {
        static readonly string _passPhrase;
        static readonly string _publickeyPath;

        static CryptographicService()
        {
            // Read once per AppDomain; a changed setting takes effect only in a new AppDomain.
            _passPhrase = WebConfigurationManager.AppSettings["SitePassPhrase"];
            _publickeyPath = WebConfigurationManager.AppSettings["PublicKey"];
        }

        public string Encrypt(string plainText)
        {
            return Cryptor.Encrypt(plainText);
        }

        public string Decrypt(string cipherText)
        {
            return Cryptor.Decrypt(cipherText);
        }

        public string PgpEncrypt(string plainText, string publicKey)
        {
            // Uses the same flag values on every call; the public key comes from the caller rather
            // than from configuration.
            return CryptoHelper.EncryptPGPInput(plainText, publicKey, true, true, false);
        }

        public string PgpDecrypt(string cipherText)
        {
            return CryptoHelper.DecryptPgpCipherText(cipherText);
        }

        public static class Cryptor
        {
            public static string Decrypt(string data)
            {
                // Turns spaces back into '+', which URL form decoding changes to spaces, before
                // the Base64 parse.
                data = data.Replace(" ", "+");
                byte[] inputArray = new byte[(data.Length) + 1];
                string result;

                try
                {
                    // DES needs an 8-byte key, so a pass phrase whose UTF-8 form has another
                    // length makes CreateDecryptor throw, and the catch below rewraps that error.
                    key = Encoding.UTF8.GetBytes(_passPhrase);
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    inputArray = (Convert.FromBase64String(data));
                    MemoryStream ms = new MemoryStream();
                    CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, IV), CryptoStreamMode.Write);
                    cs.Write(inputArray, 0, inputArray.Length);
                    // Completes the last block and removes its padding; a wrong key or altered
                    // input usually throws here.
                    cs.FlushFinalBlock();
                    Encoding encoding = Encoding.UTF8;
                    result = encoding.GetString(ms.ToArray());
                }
                catch (Exception e)
                {
                    // Invalid Base64, a bad key or bad padding are rethrown as
                    // CryptographicException with the original as the inner exception; a null
                    // input fails earlier, at Replace, outside the try.
                    throw new CryptographicException(e.Message, e);
                }

                return result;
            }

            public static string Encrypt(string data)
            {
                try
                {
                    key = Encoding.UTF8.GetBytes(_passPhrase);
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    // Spaces are not replaced here; the Base64 output can contain '+', '/' and
                    // '=', and Decrypt accepts these after its space-to-plus step.
                    byte[] inputByteArray = Encoding.UTF8.GetBytes(data);
                    MemoryStream ms = new MemoryStream();
                    CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    // Padding rounds up to whole 8-byte blocks, so an empty or 2-byte input gives
                    // one block, which is 12 Base64 characters.
                    string result = Convert.ToBase64String(ms.ToArray());
                    return result;


                }
                catch (Exception e)
                {

                    throw new CryptographicException(e.Message, e);
                }
            }

            /// <summary>
            /// Overwritten from the pass phrase at the start of each Encrypt and Decrypt call,
            /// before it is used.
            /// </summary>
            private static byte[] key = { };
            /// <summary>
            /// An 8-byte IV, matching the DES block size and shared by both directions; decryption
            /// works only with these same bytes.
            /// </summary>
            private static byte[] IV = { 18, 52, 86, 120, 144, 171, 205, 239 };

        }
    }
}
