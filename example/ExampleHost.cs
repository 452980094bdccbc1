using System;
using Google.Play.Games.Metrics;
using Google.Play.Games.Service.BattlestarEnvironment.API;
using Google.Play.Games.Service.Phenotype;
using Google.Play.Games.Service.Recorder.API;

namespace Example
{
    /// <summary>
    /// The service's part: the environment, a recorder that prints each event, and the flags
    /// </summary>
    public class ExampleHost : IBattlestarEnvironment, IRecorderModule, IRecorderLogger, IPhenotypeModule
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExampleHost(string localAppDataDir, bool enableDpapiRetry)
        {
            LocalAppDataDir = localAppDataDir;
            FlagsController.Flags.EncryptionManagerFeature.EnableDpapiRetry = enableDpapiRetry;
        }

        /// <summary>
        /// The folder given on the command line
        /// </summary>
        public string LocalAppDataDir { get; }

        /// <summary>
        /// This host, which prints each event
        /// </summary>
        public IRecorderLogger GlobalRecorderLogger => this;

        /// <summary>
        /// The flags, set from the command line
        /// </summary>
        public FlagsController FlagsController { get; } = new FlagsController();

        /// <summary>
        /// Prints the event as one line
        /// </summary>
        public void LogInstantEventWithDescriptor(BattlestarEventCode eventCode, long descriptor, RecordDetails details = null)
        {
            string dpapiError = details?.DpapiErrorDetails == null ? "" : $" dpapi-error=0x{details.DpapiErrorDetails.ErrorCode:X8}";
            Console.WriteLine($"recorder: {eventCode} descriptor={descriptor}{dpapiError}");
        }
    }
}
