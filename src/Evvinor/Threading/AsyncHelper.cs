using System;
using System.Threading.Tasks;

namespace Evvinor.Threading
{
    /// <summary>
    /// Runs asynchronous work from synchronous code.
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// Runs the task on the thread pool, waits for it and returns its result; an exception from
        /// the task is thrown as itself, not wrapped in an AggregateException.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            return Task.Run(func).GetAwaiter().GetResult();
        }
    }
}
