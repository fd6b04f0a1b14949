/*
 * Declares a settable hook that receives an async callback and returns a Task.
 */
using System;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Android.Services.ReloadManager
{
	public interface IInvokeOnMainThread
	{
		public Func<Func<Task>, Task> InvokeOnMainThread { get; set; }
	}
}
