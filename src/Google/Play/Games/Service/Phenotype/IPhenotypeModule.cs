namespace Google.Play.Games.Service.Phenotype
{
    /// <summary>
    /// The service's module of flags
    /// </summary>
    public interface IPhenotypeModule
    {
        /// <summary>
        /// Holds the flags, set by the host
        /// </summary>
        FlagsController FlagsController { get; }
    }
}
