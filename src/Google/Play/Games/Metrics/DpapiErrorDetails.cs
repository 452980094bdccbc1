namespace Google.Play.Games.Metrics
{
    /// <summary>
    /// A DPAPI error recorded with an event
    /// </summary>
    public class DpapiErrorDetails
    {
        /// <summary>
        /// The error's HResult
        /// </summary>
        public int ErrorCode { get; set; }
    }
}
