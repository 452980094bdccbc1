namespace Google.Play.Games.Service.BattlestarEnvironment.API
{
    /// <summary>
    /// The environment the service runs in
    /// </summary>
    public interface IBattlestarEnvironment
    {
        /// <summary>
        /// The folder of the service's local application data
        /// </summary>
        string LocalAppDataDir { get; }
    }
}
