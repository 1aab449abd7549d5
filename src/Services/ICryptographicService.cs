namespace Bratevik.WebApi.Services
{
    /// <summary>
    /// Encrypt and Decrypt String using a Symmetric Key Algorithm.
    /// </summary>
    public interface ICryptographicService
    {
        /// <summary>
        /// Encrypt the plain text.
        /// </summary>
        /// <param name="plainText">
        /// The plain text.
        /// </param>
        /// <returns>
        /// Returns the Encrypted string
        /// </returns>
        string Encrypt(string plainText);

        /// <summary>
        /// Decrypt the cipher text.
        /// </summary>
        /// <param name="cipherText">
        /// The cipher text.
        /// </param>
        /// <returns>
        /// Returns the decrypted string
        /// </returns>
        string Decrypt(string cipherText);

        /// <summary>
        /// Performs PGP Encryption on the specified plain text.
        /// </summary>
        /// <param name="plainText">The plain text.</param>
        /// <param name="publicKey">The public key.</param>
        /// <returns>The encrypted string</returns>
        string PgpEncrypt(string plainText, string publicKey);

        /// <summary>
        /// Performs PGP Decryption on the specified encrypted text.
        /// </summary>
        /// <param name="cipherText">The cipher text.</param>
        /// <returns>The decrypted text</returns>
        string PgpDecrypt(string cipherText);
    }
}
