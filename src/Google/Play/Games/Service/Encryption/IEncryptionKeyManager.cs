using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Play.Games.Service.Encryption
{
    /// <summary>
    /// Class to manage encryption keys
    /// </summary>
    public interface IEncryptionKeyManager
    {
        /// <summary>
        /// Loads encryption key
        /// e.g. used for loading metadata and save summary
        /// </summary>
        Task<(bool, byte[])> LoadEncryptionKeyAsync(string encryptionKeyPath, CancellationToken cancellationToken = default);

        /// <summary>
        /// Generates a new key
        /// e.g. can be used during app initialization
        /// </summary>
        Task<byte[]> GenerateNewEncryptionKeyAsync(string encryptionKeyPath,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Saves encryption key
        /// </summary>
        /// <exception cref="CryptographicException">If unable to encrypt/save key</exception>
        Task SaveEncryptionKeyAsync(string encryptionKeyPath, byte[] keyBytes,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes the encryption key
        /// </summary>
        Task<bool> DeleteEncryptionKeyAsync(string encryptionKeyPath, CancellationToken cancellationToken = default);
    }
}
