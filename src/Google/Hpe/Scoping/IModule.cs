namespace Google.Hpe.Scoping
{
    /// <summary>
    /// A module that lives for its stage
    /// </summary>
    public interface IModule<TStage>
    {
        /// <summary>
        /// Called by the host when the stage begins
        /// </summary>
        void Activate();

        /// <summary>
        /// Called by the host when the stage ends
        /// </summary>
        void Shutdown();
    }
}
