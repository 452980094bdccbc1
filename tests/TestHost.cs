using System;
using System.Collections.Generic;
using System.IO;
using Google.Play.Games.Metrics;
using Google.Play.Games.Service.BattlestarEnvironment.API;
using Google.Play.Games.Service.Encryption;
using Google.Play.Games.Service.Phenotype;
using Google.Play.Games.Service.Recorder.API;
using Jab;

namespace Security.Tests
{
    /// <summary>
    /// The service's part for a test: a temporary folder, a recorder that keeps its events, and the flags
    /// </summary>
    public sealed class TestHost : IBattlestarEnvironment, IRecorderModule, IRecorderLogger, IPhenotypeModule, IDisposable
    {
        public string LocalAppDataDir { get; } = Directory.CreateTempSubdirectory().FullName;

        public IRecorderLogger GlobalRecorderLogger => this;

        public FlagsController FlagsController { get; } = new FlagsController();

        public List<(BattlestarEventCode EventCode, long Descriptor, RecordDetails Details)> Events { get; } = new();

        public void LogInstantEventWithDescriptor(BattlestarEventCode eventCode, long descriptor, RecordDetails details = null)
        {
            Events.Add((eventCode, descriptor, details));
        }

        /// <summary>
        /// The module as the service gets it, through the Jab registration
        /// </summary>
        public IEncryptionModule CreateModule()
        {
            return new ModuleServiceProvider(typeof(IEncryptionModuleServiceProvider), this).GetService<IEncryptionModule>();
        }

        public void Dispose()
        {
            Directory.Delete(LocalAppDataDir, true);
        }
    }
}
