using Google.Play.Games.Metrics;

namespace Google.Play.Games.Service.Recorder.API
{
    /// <summary>
    /// Records the service's events
    /// </summary>
    public interface IRecorderLogger
    {
        /// <summary>
        /// Records an event that happened now, with the caller's descriptor
        /// </summary>
        void LogInstantEventWithDescriptor(BattlestarEventCode eventCode, long descriptor, RecordDetails details = null);
    }
}
