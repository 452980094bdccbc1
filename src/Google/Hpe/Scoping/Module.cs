using System.Threading;
using System.Threading.Tasks;

namespace Google.Hpe.Scoping
{
    /// <summary>
    /// Base class of a module that lives for its stage
    /// </summary>
    public abstract class Module<TStage> : IModule<TStage>
    {
        private readonly TaskCompletionSource _active =
            new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly CancellationTokenSource _shutdown = new CancellationTokenSource();

        /// <summary>
        /// Cancelled when the module shuts down
        /// </summary>
        protected CancellationToken ModuleShutdownToken => _shutdown.Token;

        /// <summary>
        /// Marks the module active, releasing the work that waits for it
        /// </summary>
        public void Activate()
        {
            _active.TrySetResult();
        }

        /// <summary>
        /// Cancels the shutdown token, and the work that still waits for activation
        /// </summary>
        public void Shutdown()
        {
            _shutdown.Cancel();
            _active.TrySetCanceled();
        }

        /// <summary>
        /// Gives the value to work that must wait until the module is active
        /// </summary>
        protected ActiveValue<T> WhenActive<T>(T value)
        {
            return new ActiveValue<T>(_active.Task, value);
        }
    }
}
