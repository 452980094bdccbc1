namespace Google.Play.Games.Service.Phenotype
{
    /// <summary>
    /// Holds the flags that the host sets
    /// </summary>
    public class FlagsController
    {
        /// <summary>
        /// The flags
        /// </summary>
        public Flags Flags { get; } = new Flags();
    }
}
