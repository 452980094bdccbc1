namespace Google.Play.Games.Service.Phenotype
{
    /// <summary>
    /// The flags of the encryption manager
    /// </summary>
    public class EncryptionManagerFeature
    {
        /// <summary>
        /// Whether key operations retry transient DPAPI errors
        /// </summary>
        public bool EnableDpapiRetry { get; set; }
    }
}
