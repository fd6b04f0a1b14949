/*
 * Runs a task-producing delegate on the thread pool and returns an outcome instead of propagating
 * failure. The awaited value goes into Result, and any exception is stored in Exception so that
 * Success reads false.
 */
using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Background.Models;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Core.Background
{
    public class UnimplementedBackgroundSafeTaskRunner
        : ServiceBase<UnimplementedBackgroundSafeTaskRunner>, IBackgroundSafeTaskRunner
    {
        public UnimplementedBackgroundSafeTaskRunner(Lazy<ILogger> logger) : base(logger)
        {
        }

        public async Task<BackgroundSafeOutcome<T>> RunBackgroundSafeTask<T>(
            Func<Task<T>> taskToRun,
            string identifier)
        {
            // Stays default when the delegate throws.
            var result = default(T)!;
            Exception? exception = null;
            try
            {
                result = await Task.Run(taskToRun);
            }
            catch(Exception ex)
            {
                exception = ex;
            }
            return new BackgroundSafeOutcome<T>{Result = result, Exception = exception};
        }
    }
}
