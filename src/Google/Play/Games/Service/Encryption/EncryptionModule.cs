/*
 * Builds Encryptor and EncryptionKeyManager instances, each with its own new EncryptionManager
 * over a new BoringSslInterop, and hands them a delegate that reads the DPAPI retry flag from the
 * phenotype flags. The local app data directory from the environment becomes the folder for every
 * Encryptor's key file.
 */
using System.Threading.Tasks;
using Google.Hpe.Scoping;
using Google.Hpe.Scoping.BssStages;
using Google.Hpe.Utils;
using Google.Play.Games.Encryption;
using Google.Play.Games.Service.BattlestarEnvironment.API;
using Google.Play.Games.Service.Phenotype;
using Google.Play.Games.Service.Recorder.API;

namespace Google.Play.Games.Service.Encryption
{
    /// <summary>
    /// Manages encryption in the Play Games Service
    /// </summary>
    public class EncryptionModule : Module<Runnable>, IEncryptionModule
    {
        private readonly IPhenotypeModule _phenotypeModule;
        private readonly IRecorderModule _recorderModule;
        private readonly IBattlestarEnvironment _battlestarEnvironment;

        /// <summary>
        /// Constructor for EncryptionModule
        /// </summary>
        public EncryptionModule(IPhenotypeModule phenotypeModule, IRecorderModule recorderModule, IBattlestarEnvironment battlestarEnvironment)
        {
            _phenotypeModule = Require.NotNull(phenotypeModule);
            _recorderModule = Require.NotNull(recorderModule);
            _battlestarEnvironment = Require.NotNull(battlestarEnvironment);
        }

        /// <summary>
        /// Gets an encryptor to use for loading, saving encrypted files
        /// </summary>
        public IEncryptor GetEncryptor(string fileName, EncryptionManager.ReadErrorDescriptor keyReadErrorDescriptor)
        {
            // The module's shutdown token becomes the token that the Encryptor's key load or
            // generation runs under, and the recorder module supplies its event logger.
            return new Encryptor(_battlestarEnvironment.LocalAppDataDir, fileName, keyReadErrorDescriptor, _recorderModule, IsDpapiRetryEnabledAsync, ModuleShutdownToken, new EncryptionManager(new BoringSslInterop()));
        }

        /// <summary>
        /// Gets an EncryptionKeyManager to use for generating and deleting encryption keys
        /// </summary>
        public IEncryptionKeyManager GetKeyManager()
        {
            return new EncryptionKeyManager(IsDpapiRetryEnabledAsync, new EncryptionManager(new BoringSslInterop()));
        }

        private async Task<bool> IsDpapiRetryEnabledAsync()
        {
            // The flag is evaluated each time a key manager asks, so retry behaviour follows the
            // current EnableDpapiRetry value rather than one captured when the object was built.
            return await WhenActive(_phenotypeModule.FlagsController).BlockingReturn(
                c => c.Flags.EncryptionManagerFeature.EnableDpapiRetry);
        }
    }
}
