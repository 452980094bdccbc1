namespace Google.Play.Games.Service.Recorder.API
{
    /// <summary>
    /// The service's recorder module
    /// </summary>
    public interface IRecorderModule
    {
        /// <summary>
        /// The logger that records the service's events
        /// </summary>
        IRecorderLogger GlobalRecorderLogger { get; }
    }
}
