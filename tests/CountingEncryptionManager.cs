/*
 * A fake manager for the key reading tests. A load always throws LoadError. Generation returns 32
 * zero bytes unless GenerateError is set, and the counters show how often each was tried. Encrypt
 * and Decrypt hand the data back unchanged, and save and delete are not supported.
 */
using System;
using Google.Play.Games.Encryption;

namespace Security.Tests
{
    /// <summary>
    /// An IEncryptionManager whose key reads always fail as told, and which counts its calls
    /// </summary>
    public class CountingEncryptionManager : IEncryptionManager
    {
        public Exception LoadError { get; set; }

        public Exception GenerateError { get; set; }

        public int LoadCalls { get; private set; }

        public int GenerateCalls { get; private set; }

        public bool LoadEncryptionKey(string path, out byte[] keyBytes)
        {
            LoadCalls++;
            // This throws whatever LoadError holds, and a null LoadError would make the throw
            // raise NullReferenceException.
            throw LoadError;
        }

        public byte[] GenerateNewEncryptionKey(string path)
        {
            GenerateCalls++;
            return GenerateError == null ? new byte[32] : throw GenerateError;
        }

        public void SaveEncryptionKey(string path, byte[] keyBytes) => throw new NotSupportedException();

        public bool DeleteEncryptionKey(string path) => throw new NotSupportedException();

        public byte[] Encrypt(byte[] data) => data;

        public byte[] Decrypt(byte[] data) => data;
    }
}
