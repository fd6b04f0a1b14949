namespace BraraRen.Mobile.Core.Services.Core.Background;

using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Background.Models;

/// <summary>
/// Describes a service which can perform background-safe tasks.
/// </summary>
public interface IBackgroundSafeTaskRunner
{
    /// <summary>
    /// Runs a background-safe task.
    /// </summary>
    /// <param name="taskToRun">The task to run.</param>
    /// <param name="identifier">An identifier to use in the outcome.</param>
    /// <typeparam name="T">The return type of the task.</typeparam>
    /// <returns>The outcome, which may have a value or an error.</returns>
    Task<BackgroundSafeOutcome<T>> RunBackgroundSafeTask<T>(Func<Task<T>> taskToRun, string identifier);
}
