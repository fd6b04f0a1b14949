/*
 * Wraps values in completed tasks and absorbs exceptions from awaited work. Exceptions are either
 * turned into a result value or passed to an optional error handler.
 */
using System;
using System.Threading.Tasks;
using BraraRen.DTO.OperationResult;

namespace BraraRen.Mobile.Core.Extensions
{
	public static class TaskExtensions
	{
		public static Task<T> AsTask<T>(this T obj) => Task.FromResult(obj);

		/// <summary>
		/// Primarily designed to be chained off functions that return OperationResults.
		/// </summary>
		public static async Task<T> TrappingErrorWith<T>(this Task<T> operation, Func<Exception, string> getErrorMessage) where T : OperationResult, new()
		{
			try
			{
				return await operation;
			}
			catch (Exception ex)
			{
				// A new T with Success false, the callback's message and the original exception.
				return new T { Success = false, Error = getErrorMessage(ex), Exception = ex };
			}
		}

		/// <summary>
		/// Being async void, it cannot be awaited by callers. Without a handler, any exception from
		/// the task is dropped.
		/// </summary>
		public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler? handler = null)
		{
			try
			{
				await task;
			}
			catch (Exception ex)
			{
				handler?.HandleError(ex);
			}
		}

		public static async void FireAndForgetSafeAsync(this ValueTask task, IErrorHandler? handler = null)
		{
			try
			{
				await task;
			}
			catch (Exception ex)
			{
				handler?.HandleError(ex);
			}
		}

		public interface IErrorHandler
		{
			void HandleError(Exception ex);
		}

		/// <summary>
		/// If the operation fails, will invoke the provided function with the exception.
		/// </summary>
		public static async Task<T> HandlingErrorWith<T>(this Task<T> operation, Func<Exception, T> getErrorResponse)
		{
			try
			{
				return await operation;
			}
			catch (Exception ex)
			{
				// Whatever the callback returns becomes the result in place of the exception.
				return getErrorResponse.Invoke(ex);
			}
		}
	}
}
