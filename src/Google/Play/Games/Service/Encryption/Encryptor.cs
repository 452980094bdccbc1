/*
 * Encrypts and decrypts byte arrays through one EncryptionManager whose key is loaded from, or
 * generated at, a file under the given directory before first use. The constructor only records
 * the path and sets up a Lazy task; the first EncryptAsync or DecryptAsync starts
 * InitializeWithRetryAsync, and all callers await that same task. Initialization tries to load the
 * key through an EncryptionKeyManager that shares the same EncryptionManager, records a metric
 * event for each exception kind, and generates a new key when loading throws or returns false.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Utils;
using Google.Play.Games.Encryption;
using Google.Play.Games.Logging;
using Google.Play.Games.Metrics;
using Google.Play.Games.Service.Recorder.API;

namespace Google.Play.Games.Service.Encryption
{
    /// <summary>
    /// Class for encrypting and decrypting files using the crypto library
    /// </summary>
    public class Encryptor : IEncryptor
    {
        private static readonly Logger _log = Logger.ForEnclosingType();
        private readonly string _encryptionKeyPath;
        private readonly EncryptionManager.ReadErrorDescriptor _keyReadErrorDescriptor;
        private readonly IRecorderLogger _recorderLogger;
        private readonly IEncryptionKeyManager _encryptionKeyManager;
        private readonly IEncryptionManager _encryptionManager;
        /// <summary>
        /// Lazy's default thread-safe mode creates the task once, so concurrent first calls share a
        /// single load or generate. The cached task keeps its outcome, so a failed initialization
        /// is seen again by later calls on this instance.
        /// </summary>
        private readonly Lazy<Task> _initTask;
        private readonly CancellationToken _cancellationToken;

        /// <summary>
        /// Constructor
        /// </summary>
        public Encryptor(string localAppDirectory, string fileName, EncryptionManager.ReadErrorDescriptor keyReadErrorDescriptor,
            IRecorderModule recorderModule, Func<Task<bool>> isRetryEnabledAsync, CancellationToken cancellationToken, IEncryptionManager encryptionManager)
        {
            _encryptionKeyPath = Path.Combine(Require.NotNull(localAppDirectory),
                Require.NotNull(fileName));
            _keyReadErrorDescriptor = keyReadErrorDescriptor;
            _recorderLogger = Require.NotNull(recorderModule).GlobalRecorderLogger;
            _encryptionManager = Require.NotNull(encryptionManager);
            _cancellationToken = cancellationToken;
            // Passing _encryptionManager here means key loading and generation act on the same
            // object that Encrypt and Decrypt use afterwards.
            _encryptionKeyManager = new EncryptionKeyManager(isRetryEnabledAsync, _encryptionManager);
            _initTask = new Lazy<Task>(InitializeWithRetryAsync);
        }

        /// <summary>
        /// Encrypt the data into data + 28 Byte tag
        /// </summary>
        public async Task<byte[]> EncryptAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            // The caller's token cancels only this wait; the shared initialization keeps running
            // under the constructor's token.
            await _initTask.Value.WaitAsync(cancellationToken);
            return _encryptionManager.Encrypt(data);
        }

        /// <summary>
        /// Decrypts the data which has format data + 28 Byte tag
        /// </summary>
        public async Task<byte[]> DecryptAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            await _initTask.Value.WaitAsync(cancellationToken);
            return _encryptionManager.Decrypt(data);
        }

        /// <summary>
        /// Load or generate encryption key during init
        /// </summary>
        private async Task InitializeWithRetryAsync()
        {
            try
            {
                // The returned key bytes are discarded; only the success flag decides whether a
                // new key is generated.
                var (isSuccess, _) = await _encryptionKeyManager.LoadEncryptionKeyAsync(_encryptionKeyPath, _cancellationToken);
                if (isSuccess)
                {
                    return;
                }
            }
            catch (Exception ex) when (ex is CryptographicException or OutOfMemoryException)
            {
                // The DPAPI error details carry ex.HResult, and the descriptor passed to the
                // constructor tags which key read failed.
                _recorderLogger.LogInstantEventWithDescriptor(BattlestarEventCode.EncryptionKeyCryptographicException,
                    (long)_keyReadErrorDescriptor,
                    CreateRecordDetailsWithDpapiError(ex.HResult));
                _log.Warn($"DPAPI Exception on key load: {ex}");
            }
            catch (IOException ex)
            {
                _recorderLogger.LogInstantEventWithDescriptor(BattlestarEventCode.EncryptionKeyIOException,
                    (long)_keyReadErrorDescriptor);
                _log.Warn($"IO Exception reading key: {ex}");
            }
            catch (Exception ex)
            {
                _recorderLogger.LogInstantEventWithDescriptor(BattlestarEventCode.EncryptionKeyException,
                    (long)_keyReadErrorDescriptor);
                _log.Warn($"Exception reading key: {ex}");
            }

            _log.Warn($"Unable to read {_encryptionKeyPath}, generating new key.");
            // An exception here faults the cached initialization task, and every later
            // EncryptAsync or DecryptAsync caller receives it.
            await _encryptionKeyManager.GenerateNewEncryptionKeyAsync(_encryptionKeyPath, _cancellationToken);
        }

        private RecordDetails CreateRecordDetailsWithDpapiError(int errorCode)
        {
            var recordDetails = new RecordDetails();
            recordDetails.DpapiErrorDetails = new DpapiErrorDetails { ErrorCode = errorCode };
            return recordDetails;
        }
    }
}
