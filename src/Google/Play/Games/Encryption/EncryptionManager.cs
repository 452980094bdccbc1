using System;
using System.IO;
using System.Security.Cryptography;
using Google.Hpe.Utils;

namespace Google.Play.Games.Encryption
{
    /// <summary>
    /// Keeps one current AES-256 key, protected on disk by DPAPI, and seals data under it with
    /// AES-GCM
    /// </summary>
    public class EncryptionManager : IEncryptionManager
    {
        /// <summary>
        /// The caller's tag for which file's key failed to read
        /// </summary>
        public enum ReadErrorDescriptor
        {
            /// <summary>
            /// The key of a metadata file
            /// </summary>
            Metadata = 1,
        }

        private const int KeySize = 32;
        private const int NonceSize = 12;
        private const int TagSize = 16;

        private readonly BoringSslInterop _boringSsl;
        private byte[] _key;

        /// <summary>
        /// Constructor
        /// </summary>
        public EncryptionManager(BoringSslInterop boringSsl)
        {
            _boringSsl = Require.NotNull(boringSsl);
        }

        /// <summary>
        /// Makes, saves and returns a new key, which becomes the current one
        /// </summary>
        public byte[] GenerateNewEncryptionKey(string path)
        {
            byte[] keyBytes = new byte[KeySize];
            _boringSsl.RandBytes(keyBytes);
            SaveEncryptionKey(path, keyBytes);
            _key = keyBytes;
            return keyBytes;
        }

        /// <summary>
        /// Loads the key at the path, which becomes the current one; false when there is none
        /// </summary>
        public bool LoadEncryptionKey(string path, out byte[] keyBytes)
        {
            keyBytes = null;
            if (!File.Exists(path))
            {
                return false;
            }

            keyBytes = ProtectedData.Unprotect(File.ReadAllBytes(path), null, DataProtectionScope.CurrentUser);
            _key = keyBytes;
            return true;
        }

        /// <summary>
        /// Protects the key for the current user and writes it to the path
        /// </summary>
        /// <exception cref="CryptographicException">If unable to encrypt/save key</exception>
        public void SaveEncryptionKey(string path, byte[] keyBytes)
        {
            byte[] protectedKey = ProtectedData.Protect(keyBytes, null, DataProtectionScope.CurrentUser);
            try
            {
                File.WriteAllBytes(path, protectedKey);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                throw new CryptographicException($"Unable to save key to {path}", ex);
            }
        }

        /// <summary>
        /// Deletes the key at the path; false when there was none
        /// </summary>
        public bool DeleteEncryptionKey(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            File.Delete(path);
            return true;
        }

        /// <summary>
        /// Encrypts the data into ciphertext, then the 12 byte nonce and the 16 byte tag
        /// </summary>
        public byte[] Encrypt(byte[] data)
        {
            byte[] output = new byte[data.Length + NonceSize + TagSize];
            Span<byte> nonce = output.AsSpan(data.Length, NonceSize);
            _boringSsl.RandBytes(nonce);
            _boringSsl.AesGcmSeal(_key, nonce, data, output.AsSpan(0, data.Length), output.AsSpan(data.Length + NonceSize));
            return output;
        }

        /// <summary>
        /// Decrypts what Encrypt made; throws CryptographicException where the data is too short
        /// or the tag does not verify
        /// </summary>
        public byte[] Decrypt(byte[] data)
        {
            int length = data.Length - NonceSize - TagSize;
            if (length < 0)
            {
                throw new CryptographicException("The data is shorter than its nonce and tag");
            }

            byte[] output = new byte[length];
            _boringSsl.AesGcmOpen(_key, data.AsSpan(length, NonceSize), data.AsSpan(0, length),
                data.AsSpan(length + NonceSize), output);
            return output;
        }
    }
}
