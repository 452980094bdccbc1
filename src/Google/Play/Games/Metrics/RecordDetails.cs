namespace Google.Play.Games.Metrics
{
    /// <summary>
    /// Details recorded with an event
    /// </summary>
    public class RecordDetails
    {
        /// <summary>
        /// The DPAPI error, where there is one
        /// </summary>
        public DpapiErrorDetails DpapiErrorDetails { get; set; }
    }
}
