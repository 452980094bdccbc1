/*
 * Tests EncryptionKeyManager's retry of failed key loads. Create gives it a fake manager whose
 * loads throw a CryptographicException with the chosen HResult, and a flag delegate that returns
 * the chosen retry value. With 0x8007000D and retry on, the load is tried twelve times. Another
 * HResult, or retry off, gives a single try.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Service.Encryption;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The DPAPI retry rule
    /// </summary>
    public class EncryptionKeyManagerTests
    {
        private const int ErrorInvalidData = unchecked((int)0x8007000D);

        private static (CountingEncryptionManager, EncryptionKeyManager) Create(int hResult, bool retry)
        {
            var manager = new CountingEncryptionManager { LoadError = new CryptographicException(hResult) };
            // The first constructor argument is the delegate that decides whether retrying is on.
            return (manager, new EncryptionKeyManager(() => Task.FromResult(retry), manager));
        }

        [Fact]
        public async Task TransientDpapiErrorIsTriedTwelveTimesThenRethrown()
        {
            var (manager, keyManager) = Create(ErrorInvalidData, true);
            var error = await Assert.ThrowsAsync<CryptographicException>(() => keyManager.LoadEncryptionKeyAsync("key"));
            // Assert.Same expects the last load's own exception object, not a wrapper around it.
            Assert.Same(manager.LoadError, error);
            Assert.Equal(12, manager.LoadCalls);
        }

        [Theory]
        [InlineData(unchecked((int)0x80090016), true)]
        [InlineData(ErrorInvalidData, false)]
        public async Task ErrorIsTriedOnceWhenNotTransientOrRetryIsOff(int hResult, bool retry)
        {
            var (manager, keyManager) = Create(hResult, retry);
            await Assert.ThrowsAsync<CryptographicException>(() => keyManager.LoadEncryptionKeyAsync("key"));
            Assert.Equal(1, manager.LoadCalls);
        }

        [Fact]
        public async Task CancellingDuringTheDelayEndsRetries()
        {
            var (manager, keyManager) = Create(ErrorInvalidData, true);
            // The 200 ms cancellation must fire during the wait after the first failure, which is
            // why only one call is expected.
            using var cancellation = new CancellationTokenSource(TimeSpan.FromMilliseconds(200));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(
                () => keyManager.LoadEncryptionKeyAsync("key", cancellation.Token));
            Assert.Equal(1, manager.LoadCalls);
        }
    }
}
