// Stand-in for Axemasta.SuperWebView (not served): SuperWebView, a Xamarin.Forms WebView whose
// Navigating event may be deferred and whose ProgressChanged reports loading. It is driven by what
// the platform reports to the WebView: each navigation the platform announces raises Navigating
// with SuperWebNavigatingEventArgs (cancel it to stop the navigation; take a deferral to decide
// later: the navigation waits, then goes ahead unless cancelled); each finished load raises
// ProgressChanged at 100 percent.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Axemasta.SuperWebView
{
    public class SuperWebView : WebView
    {
        private string _approvedUrl;

        public SuperWebView()
        {
            base.Navigating += OnPlatformNavigating;
            Navigated += (_, _) => ProgressChanged?.Invoke(this, new ProgressEventArgs(100));
        }

        public new event EventHandler<SuperWebNavigatingEventArgs> Navigating;

        public event EventHandler<ProgressEventArgs> ProgressChanged;

        private void OnPlatformNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The navigation started again once its deferral ended was already allowed.
            if (e.Url == _approvedUrl)
            {
                _approvedUrl = null;
                return;
            }

            var args = new SuperWebNavigatingEventArgs(e.NavigationEvent, e.Source, e.Url);
            Navigating?.Invoke(this, args);
            if (args.Cancel || !args.IsDeferred) e.Cancel = args.Cancel;
            else
            {
                // Held back until every deferral is complete, then started again unless cancelled.
                e.Cancel = true;
                args.DeferralCompleted.ContinueWith(_ => Device.BeginInvokeOnMainThread(() =>
                {
                    if (args.Cancel) return;
                    _approvedUrl = args.Url;
                    Source = new UrlWebViewSource { Url = args.Url };
                }), TaskScheduler.Default);
            }
        }
    }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(double percentageComplete) => PercentageComplete = percentageComplete;

        /// <summary>How much of the page has loaded, from 0 to 100.</summary>
        public double PercentageComplete { get; }
    }

    public class SuperWebNavigatingEventArgs : DeferrableEventArgs
    {
        public SuperWebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url)
        {
            NavigationEvent = navigationEvent;
            Source = source;
            Url = url;
        }

        public WebNavigationEvent NavigationEvent { get; }

        public WebViewSource Source { get; }

        public string Url { get; }

        public bool Cancel { get; set; }
    }

    public interface IDeferralToken
    {
        void Complete();
    }

    /// <summary>Event arguments whose handlers can make the sender wait with GetDeferral().</summary>
    public class DeferrableEventArgs : EventArgs
    {
        private readonly TaskCompletionSource<bool> _completed = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private int _pending;

        internal bool IsDeferred => Volatile.Read(ref _pending) > 0;

        internal Task DeferralCompleted => _completed.Task;

        public IDeferralToken GetDeferral()
        {
            Interlocked.Increment(ref _pending);
            return new DeferralToken(this);
        }

        private sealed class DeferralToken : IDeferralToken
        {
            private DeferrableEventArgs _owner;

            public DeferralToken(DeferrableEventArgs owner) => _owner = owner;

            public void Complete()
            {
                var owner = Interlocked.Exchange(ref _owner, null);
                if (owner != null && Interlocked.Decrement(ref owner._pending) == 0) owner._completed.TrySetResult(true);
            }
        }
    }
}
