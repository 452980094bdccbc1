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
    public interface IEncryptionModule : IModule<Runnable>
    {
        /// <summary>
        /// Gets an encryptor to use for loading, saving encrypted files
        /// </summary>
        IEncryptor GetEncryptor(string fileName, EncryptionManager.ReadErrorDescriptor keyReadErrorDescriptor);
        
        /// <summary>
        /// Gets an EncryptionKeyManager to use for generating and deleting encryption keys
        /// </summary>
        IEncryptionKeyManager GetKeyManager();
    }
}
