namespace Google.Play.Games.Encryption
{
    /// <summary>
    /// Keeps one current key on disk and encrypts and decrypts data under it
    /// </summary>
    public interface IEncryptionManager
    {
        /// <summary>
        /// Makes, saves and returns a new key, which becomes the current one
        /// </summary>
        byte[] GenerateNewEncryptionKey(string path);

        /// <summary>
        /// Loads the key at the path, which becomes the current one; false when there is none
        /// </summary>
        bool LoadEncryptionKey(string path, out byte[] keyBytes);

        /// <summary>
        /// Protects the key and writes it to the path
        /// </summary>
        void SaveEncryptionKey(string path, byte[] keyBytes);

        /// <summary>
        /// Deletes the key at the path; false when there was none
        /// </summary>
        bool DeleteEncryptionKey(string path);

        /// <summary>
        /// Encrypts the data into data + 28 Byte tag
        /// </summary>
        byte[] Encrypt(byte[] data);

        /// <summary>
        /// Decrypts the data which has format data + 28 Byte tag
        /// </summary>
        byte[] Decrypt(byte[] data);
    }
}
