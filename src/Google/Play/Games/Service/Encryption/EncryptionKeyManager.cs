/*
 * Wraps key generation, loading and saving on an IEncryptionManager in thread-pool work with an
 * optional retry loop for CryptographicExceptions carrying one of three HResults, while deletion
 * runs once without retry. Every retried call first awaits the injected flag delegate, and when it
 * yields false the operation runs exactly once. When it yields true, ExecuteWithRetryAsync reruns
 * the operation after a fixed delay until it succeeds, a different error occurs or the attempt
 * limit is reached, logging each retry and the final give-up.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Utils;
using Google.Play.Games.Encryption;
using Google.Play.Games.Logging;

namespace Google.Play.Games.Service.Encryption
{
    /// <summary>
    /// Class to manage encryption keys
    /// </summary>
    public class EncryptionKeyManager : IEncryptionKeyManager
    {
        private static readonly Logger _log = Logger.ForEnclosingType();
        /// <summary>
        /// Paired with MaxDpapiAttempts, 12 attempts leave 11 waits, so a persistent transient
        /// error is rethrown after about 5.5 seconds of delay plus the time of the attempts
        /// themselves.
        /// </summary>
        private static readonly TimeSpan _dpapiRetryDelay = TimeSpan.FromMilliseconds(500);
        private const int MaxDpapiAttempts = 12;
        /// <summary>
        /// These three HResults are the ones compared in ExecuteWithRetryAsync; only a
        /// CryptographicException whose HResult equals one of them is retried.
        /// </summary>
        private const int ErrorInvalidData = unchecked((int)0x8007000D);
        private const int NteBadKeyState = unchecked((int)0x8009000B);
        private const int ErrorAccessDenied = unchecked((int)0x80070005);

        private readonly Func<Task<bool>> _isRetryEnabledAsync;
        private readonly IEncryptionManager _encryptionManager;

        /// <summary>
        /// Constructor
        /// </summary>
        public EncryptionKeyManager(Func<Task<bool>> isRetryEnabledAsync, IEncryptionManager encryptionManager)
        {
            _isRetryEnabledAsync = Require.NotNull(isRetryEnabledAsync);
            _encryptionManager = Require.NotNull(encryptionManager);
        }

        /// <summary>
        /// Generates a new key
        /// </summary>
        public async Task<byte[]> GenerateNewEncryptionKeyAsync(string encryptionKeyPath,
            CancellationToken cancellationToken = default)
        {
            return await ExecuteWithRetryAsync(() =>
            {
                return _encryptionManager.GenerateNewEncryptionKey(encryptionKeyPath);
            }, _isRetryEnabledAsync, cancellationToken);
        }

        /// <summary>
        /// Loads key
        /// </summary>
        public async Task<(bool, byte[])> LoadEncryptionKeyAsync(string encryptionKeyPath, CancellationToken cancellationToken = default)
        {
            byte[] keyBytes = null;
            // The lambda captures keyBytes and assigns it through the out parameter on the worker
            // thread; after retries it holds whatever the last attempt wrote.
            bool result = await ExecuteWithRetryAsync(() =>
            {
                return _encryptionManager.LoadEncryptionKey(encryptionKeyPath, out keyBytes);
            }, _isRetryEnabledAsync, cancellationToken);
            return (result, keyBytes);
        }

        /// <summary>
        /// Deletes the encryption key
        /// </summary>
        public async Task<bool> DeleteEncryptionKeyAsync(string encryptionKeyPath, CancellationToken cancellationToken = default)
        {
            // Runs once on the thread pool and not through ExecuteWithRetryAsync, so any exception
            // reaches the caller directly.
            return await Task.Run(() =>
            {
                return _encryptionManager.DeleteEncryptionKey(encryptionKeyPath);
            }, cancellationToken);
        }

        /// <summary>
        /// Saves encryption key
        /// </summary> 
        public async Task SaveEncryptionKeyAsync(string encryptionKeyPath, byte[] keyBytes,
            CancellationToken cancellationToken = default)
        {
            await ExecuteWithRetryAsync(() =>
            {
                _encryptionManager.SaveEncryptionKey(encryptionKeyPath, keyBytes);
                // The value only fits the Func<T> shape of ExecuteWithRetryAsync and is discarded.
                return true;
            }, _isRetryEnabledAsync, cancellationToken);
        }

        private async Task<T> ExecuteWithRetryAsync<T>(Func<T> operation, Func<Task<bool>> isRetryEnabledAsync,
            CancellationToken cancellationToken)
        {
            // The flag is read once per call, so a change takes effect on the next operation, not
            // partway through a retry loop.
            if (!await isRetryEnabledAsync())
            {
                return await Task.Run(operation, cancellationToken);
            }
            int attempt = 1;
            while (true)
            {
                try
                {
                    // Exceptions other than CryptographicException, including cancellation from
                    // Task.Run or Task.Delay, leave the loop at once.
                    return await Task.Run(operation, cancellationToken);
                }
                catch (CryptographicException ex)
                {
                    bool isTransientDpapiError = ex.HResult == ErrorAccessDenied || ex.HResult == ErrorInvalidData ||
                                                 ex.HResult == NteBadKeyState;
                    // Example: if attempt 12 fails with a listed HResult, 12 < 12 is false, so the
                    // error is logged and rethrown instead of delayed.
                    if (isTransientDpapiError && attempt < MaxDpapiAttempts)
                    {
                        _log.Warn($"Transient DPAPI error (HResult: 0x{ex.HResult:X}). ", $"Attempt {attempt} of {MaxDpapiAttempts}. Retrying in {_dpapiRetryDelay}.");
                        await Task.Delay(_dpapiRetryDelay, cancellationToken);
                    }
                    else
                    {
                        if (isTransientDpapiError)
                        {
                            _log.Error($"Transient DPAPI error (HResult: 0x{ex.HResult:X}) ", $"persisted after {MaxDpapiAttempts} attempts.");
                        }

                        // A bare throw keeps the original stack trace.
                        throw;
                    }

                    attempt++;
                }
            }
        }
    }
}
