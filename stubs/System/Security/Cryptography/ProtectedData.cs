// Stand-in for Windows DPAPI as the package System.Security.Cryptography.ProtectedData gives it;
// that package throws PlatformNotSupportedException off Windows. Blobs are sealed with AES-GCM
// under a key derived from the current user's and the machine's names (and the entropy), so a
// blob opens only for the same user on the same machine; unlike DPAPI, no secret of the user's
// guards it.
using System.Text;

namespace System.Security.Cryptography
{
    /// <summary>
    /// Protects data for the current user
    /// </summary>
    public static class ProtectedData
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private const int ErrorInvalidData = unchecked((int)0x8007000D);

        /// <summary>
        /// Seals the data for the current user on this machine
        /// </summary>
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            byte[] blob = new byte[NonceSize + userData.Length + TagSize];
            Span<byte> nonce = blob.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using var aesGcm = new AesGcm(DeriveKey(optionalEntropy), TagSize);
            aesGcm.Encrypt(nonce, userData, blob.AsSpan(NonceSize, userData.Length),
                blob.AsSpan(NonceSize + userData.Length));
            return blob;
        }

        /// <summary>
        /// Opens a blob that Protect made; throws CryptographicException with HResult
        /// 0x8007000D (ERROR_INVALID_DATA) where it is malformed or does not verify
        /// </summary>
        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            int length = encryptedData.Length - NonceSize - TagSize;
            if (length < 0)
            {
                throw new CryptographicException(ErrorInvalidData);
            }

            byte[] userData = new byte[length];
            using var aesGcm = new AesGcm(DeriveKey(optionalEntropy), TagSize);
            try
            {
                aesGcm.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize, length),
                    encryptedData.AsSpan(NonceSize + length), userData);
            }
            catch (CryptographicException)
            {
                throw new CryptographicException(ErrorInvalidData);
            }

            return userData;
        }

        private static byte[] DeriveKey(byte[] optionalEntropy)
        {
            byte[] owner = Encoding.UTF8.GetBytes($"{Environment.UserName}@{Environment.MachineName}");
            return HMACSHA256.HashData(optionalEntropy ?? Array.Empty<byte>(), owner);
        }
    }
}
