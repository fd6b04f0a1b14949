/*
 * Wraps an action that runs on the first Dispose call only; the atomic swap to null makes later or
 * concurrent calls, and Empty's Dispose, do nothing.
 */
using System;
using System.Threading;

namespace BraraRen.Mobile.Core.Helpers
{
    public class DisposableAction : IDisposable
    {
        public DisposableAction(Action disposeAction)
        {
            _disposeAction = disposeAction;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _disposeAction, null)?.Invoke();
        }

        public static readonly DisposableAction Empty = new DisposableAction(null);
        private Action _disposeAction;
    }
}
