using System.Threading;
using System.Threading.Tasks;

namespace Google.Play.Games.Service.Encryption
{
    /// <summary>
    /// Interface for encrypting and decrypting data using open ssl libraries
    /// </summary>
    public interface IEncryptor
    {
        /// <summary>
        /// Encrypt the data into data + 28 Byte tag
        /// </summary>
        Task<byte[]> EncryptAsync(byte[] data, CancellationToken cancellationToken = default);

        /// <summary>
        /// Decrypts the data which has format data + 28 Byte tag
        /// </summary>
        Task<byte[]> DecryptAsync(byte[] data, CancellationToken cancellationToken = default);
    }
}
