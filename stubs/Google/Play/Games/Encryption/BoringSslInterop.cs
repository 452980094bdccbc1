// Stand-in for the service's wrapper of the native BoringSSL library, which cannot be had here:
// its random bytes and AES-256-GCM seal and open are handed on to .NET's
// System.Security.Cryptography.
using System;
using System.Security.Cryptography;

namespace Google.Play.Games.Encryption
{
    /// <summary>
    /// Random bytes and AES-GCM, as the native library gives them
    /// </summary>
    public class BoringSslInterop
    {
        /// <summary>
        /// Fills the buffer with random bytes
        /// </summary>
        public void RandBytes(Span<byte> buffer)
        {
            RandomNumberGenerator.Fill(buffer);
        }

        /// <summary>
        /// Encrypts the plaintext into the ciphertext and writes the tag
        /// </summary>
        public void AesGcmSeal(byte[] key, ReadOnlySpan<byte> nonce, ReadOnlySpan<byte> plaintext,
            Span<byte> ciphertext, Span<byte> tag)
        {
            using var aesGcm = new AesGcm(key, tag.Length);
            aesGcm.Encrypt(nonce, plaintext, ciphertext, tag);
        }

        /// <summary>
        /// Decrypts the ciphertext into the plaintext; throws CryptographicException where the tag
        /// does not verify
        /// </summary>
        public void AesGcmOpen(byte[] key, ReadOnlySpan<byte> nonce, ReadOnlySpan<byte> ciphertext,
            ReadOnlySpan<byte> tag, Span<byte> plaintext)
        {
            using var aesGcm = new AesGcm(key, tag.Length);
            aesGcm.Decrypt(nonce, ciphertext, tag, plaintext);
        }
    }
}
