/*
 * Tests the encryption module as the service builds it, and the key reading rules of Encryptor.
 * xUnit creates a new instance for each test, so each test gets its own host and its own module
 * that is not yet active, and Dispose cleans up the host. The module tests round trip data through
 * encryptors of one key file. They also cover an unreadable key, the key manager's file
 * operations, and waiting on activation and shutdown. The last two tests build an Encryptor
 * directly over CountingEncryptionManager to pin down which events are recorded and how often keys
 * are generated.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Encryption;
using Google.Play.Games.Metrics;
using Google.Play.Games.Service.Encryption;
using Jab;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The module's jobs, as the service starts it, and the key reading rules of its encryptors
    /// </summary>
    public sealed class EncryptionModuleTests : IDisposable
    {
        /// <summary>
        /// Metadata is 1, so recorded events are expected to carry descriptor 1L.
        /// </summary>
        private const EncryptionManager.ReadErrorDescriptor Descriptor = EncryptionManager.ReadErrorDescriptor.Metadata;
        /// <summary>
        /// This is 12 bytes, so its ciphertext is 40 bytes.
        /// </summary>
        private static readonly byte[] Data = Encoding.UTF8.GetBytes("save summary");
        private readonly TestHost _host = new TestHost();
        private readonly IEncryptionModule _module;

        public EncryptionModuleTests()
        {
            // The module is left inactive here because the activation tests depend on that, and
            // every other test calls Activate itself.
            _module = _host.CreateModule();
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        [Fact]
        public void RegistrationGivesOneEncryptionModule()
        {
            var provider = new ModuleServiceProvider(typeof(IEncryptionModuleServiceProvider), _host);
            IEncryptionModule module = provider.GetService<IEncryptionModule>();
            Assert.IsType<EncryptionModule>(module);
            // Both calls give one instance, because the provider keeps a built singleton for later
            // calls.
            Assert.Same(module, provider.GetService<IEncryptionModule>());
        }

        [Fact]
        public async Task EncryptorOfTheSameFileDecryptsWhatAnotherEncrypted()
        {
            _module.Activate();
            byte[] encrypted = await _module.GetEncryptor("data.key", Descriptor).EncryptAsync(Data);
            // The 28 extra bytes are the 12 byte nonce and the 16 byte tag: 12 + 28 = 40.
            Assert.Equal(Data.Length + 28, encrypted.Length);
            // A new encryptor of the same file must read the key the first one saved.
            IEncryptor second = _module.GetEncryptor("data.key", Descriptor);
            Assert.Equal(Data, await second.DecryptAsync(encrypted));
            // Changing one ciphertext bit makes the GCM tag fail to verify.
            encrypted[0] ^= 1;
            await Assert.ThrowsAnyAsync<CryptographicException>(() => second.DecryptAsync(encrypted));
            // A tag failure on the data is not a key read failure, so nothing is recorded.
            Assert.Empty(_host.Events);
        }

        [Fact]
        public async Task UnreadableKeyIsRecordedAndReplaced()
        {
            _module.Activate();
            byte[] encrypted = await _module.GetEncryptor("data.key", Descriptor).EncryptAsync(Data);
            string keyPath = Path.Combine(_host.LocalAppDataDir, "data.key");
            byte[] key = File.ReadAllBytes(keyPath);
            // The first byte of the saved blob lies in its nonce, so Unprotect fails with
            // 0x8007000D.
            key[0] ^= 1;
            File.WriteAllBytes(keyPath, key);

            IEncryptor encryptor = _module.GetEncryptor("data.key", Descriptor);
            // The failed read is expected to be recorded and the key replaced, so this encrypt
            // still succeeds.
            byte[] reencrypted = await encryptor.EncryptAsync(Data);
            var (eventCode, descriptor, details) = Assert.Single(_host.Events);
            Assert.Equal(BattlestarEventCode.EncryptionKeyCryptographicException, eventCode);
            Assert.Equal((long)Descriptor, descriptor);
            Assert.Equal(unchecked((int)0x8007000D), details.DpapiErrorDetails.ErrorCode);
            // The old ciphertext was sealed under the replaced key, so it cannot be opened.
            await Assert.ThrowsAnyAsync<CryptographicException>(() => encryptor.DecryptAsync(encrypted));
            Assert.Equal(Data, await _module.GetEncryptor("data.key", Descriptor).DecryptAsync(reencrypted));
            // Still one event, because the replacement key reads back cleanly.
            Assert.Single(_host.Events);
        }

        [Fact]
        public async Task KeyManagerGeneratesSavesLoadsAndDeletesKeys()
        {
            _module.Activate();
            IEncryptionKeyManager keyManager = _module.GetKeyManager();
            string keyPath = Path.Combine(_host.LocalAppDataDir, "manager.key");
            byte[] generated = await keyManager.GenerateNewEncryptionKeyAsync(keyPath);
            var (found, loaded) = await keyManager.LoadEncryptionKeyAsync(keyPath);
            Assert.True(found);
            Assert.Equal(generated, loaded);

            byte[] saved = RandomNumberGenerator.GetBytes(32);
            await keyManager.SaveEncryptionKeyAsync(keyPath, saved);
            (found, loaded) = await keyManager.LoadEncryptionKeyAsync(keyPath);
            Assert.True(found);
            Assert.Equal(saved, loaded);

            Assert.True(await keyManager.DeleteEncryptionKeyAsync(keyPath));
            // Loading a deleted key returns (false, null), just as loading a key that never
            // existed does.
            Assert.Equal((false, null), await keyManager.LoadEncryptionKeyAsync(keyPath));
            Assert.False(await keyManager.DeleteEncryptionKeyAsync(keyPath));
        }

        [Fact]
        public async Task KeyThatCannotBeWrittenThrowsCryptographicException()
        {
            _host.FlagsController.Flags.EncryptionManagerFeature.EnableDpapiRetry = true;
            _module.Activate();
            // The "missing" folder does not exist, so the write throws an IOException that
            // SaveEncryptionKey turns into a CryptographicException.
            string keyPath = Path.Combine(_host.LocalAppDataDir, "missing", "data.key");
            await Assert.ThrowsAsync<CryptographicException>(
                () => _module.GetKeyManager().SaveEncryptionKeyAsync(keyPath, new byte[32]));
        }

        [Fact]
        public async Task KeyOperationWaitsUntilTheModuleIsActivated()
        {
            Task<byte[]> encrypt = _module.GetEncryptor("data.key", Descriptor).EncryptAsync(Data);
            // The wait gives the operation time to finish if it were not waiting for activation.
            await Task.Delay(200);
            Assert.False(encrypt.IsCompleted);
            _module.Activate();
            Assert.Equal(Data.Length + 28, (await encrypt).Length);
        }

        [Fact]
        public async Task ShutdownBeforeActivationEndsAWaitingKeyOperation()
        {
            Task<byte[]> encrypt = _module.GetEncryptor("data.key", Descriptor).EncryptAsync(Data);
            // The waiting operation is expected to end with cancellation rather than stay pending.
            _module.Shutdown();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => encrypt);
        }

        [Theory]
        [InlineData(typeof(IOException), BattlestarEventCode.EncryptionKeyIOException)]
        [InlineData(typeof(InvalidOperationException), BattlestarEventCode.EncryptionKeyException)]
        public async Task KeyReadErrorIsRecordedAndANewKeyGenerated(Type errorType, BattlestarEventCode expected)
        {
            // Activator builds the exception with its parameterless constructor.
            var manager = new CountingEncryptionManager { LoadError = (Exception)Activator.CreateInstance(errorType) };
            await CreateEncryptor(manager).EncryptAsync(Data);
            // Read errors that are not cryptographic are recorded without details.
            Assert.Equal((expected, (long)Descriptor, (RecordDetails)null), Assert.Single(_host.Events));
            Assert.Equal(1, manager.GenerateCalls);
        }

        [Fact]
        public async Task FailedKeyGenerationFailsEveryLaterCall()
        {
            var manager = new CountingEncryptionManager { LoadError = new IOException(), GenerateError = new CryptographicException() };
            IEncryptor encryptor = CreateEncryptor(manager);
            await Assert.ThrowsAsync<CryptographicException>(() => encryptor.EncryptAsync(Data));
            await Assert.ThrowsAsync<CryptographicException>(() => encryptor.DecryptAsync(Data));
            // The failed generation is not tried again, so the decrypt fails without a second
            // call.
            Assert.Equal(1, manager.GenerateCalls);
        }

        private Encryptor CreateEncryptor(IEncryptionManager manager)
        {
            // The retry flag is off and no cancellation is used, so each load is tried once. The
            // host records the events.
            return new Encryptor(_host.LocalAppDataDir, "data.key", Descriptor, _host, () => Task.FromResult(false),
                CancellationToken.None, manager);
        }
    }
}
