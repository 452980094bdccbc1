namespace Google.Play.Games.Service.Phenotype
{
    /// <summary>
    /// The flags, by feature
    /// </summary>
    public class Flags
    {
        /// <summary>
        /// The flags of the encryption manager
        /// </summary>
        public EncryptionManagerFeature EncryptionManagerFeature { get; } = new EncryptionManagerFeature();
    }
}
