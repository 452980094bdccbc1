using System;
using System.Threading.Tasks;

namespace Google.Hpe.Scoping
{
    /// <summary>
    /// A value that is used only once its module is active
    /// </summary>
    public class ActiveValue<T>
    {
        private readonly Task _whenActive;
        private readonly T _value;

        /// <summary>
        /// Constructor
        /// </summary>
        public ActiveValue(Task whenActive, T value)
        {
            _whenActive = whenActive;
            _value = value;
        }

        /// <summary>
        /// Completes with func(value) once the module is active; cancelled if it shuts down first
        /// </summary>
        public async Task<TResult> BlockingReturn<TResult>(Func<T, TResult> func)
        {
            await _whenActive;
            return func(_value);
        }
    }
}
