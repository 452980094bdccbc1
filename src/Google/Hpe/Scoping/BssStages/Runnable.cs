namespace Google.Hpe.Scoping.BssStages
{
    /// <summary>
    /// The stage of the running service; modules bound to it live while the service runs
    /// </summary>
    public sealed class Runnable
    {
    }
}
