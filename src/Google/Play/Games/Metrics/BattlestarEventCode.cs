namespace Google.Play.Games.Metrics
{
    /// <summary>
    /// Codes of the events that the recorder logs
    /// </summary>
    public enum BattlestarEventCode
    {
        /// <summary>
        /// Reading an encryption key failed in DPAPI or cryptography
        /// </summary>
        EncryptionKeyCryptographicException,

        /// <summary>
        /// Reading an encryption key failed with an I/O error
        /// </summary>
        EncryptionKeyIOException,

        /// <summary>
        /// Reading an encryption key failed otherwise
        /// </summary>
        EncryptionKeyException,
    }
}
