/*
 * Drives Xamarin.Forms animations through the element's named-animation API and wraps each one as
 * a task that completes with the finished callback's cancelled flag. The colour and scroll helpers
 * interpolate linearly and pass each value to a caller callback. AnimateTo applies an update
 * action to the view. Each ColorTo run gets a unique name that is recorded per element, so
 * CancelAnimation can abort it.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AiForms.Dialogs.Renderers;

namespace BraraRen.Mobile.Core.Extensions
{
#pragma warning disable IDE1006
    public static class AnimationExtensions
    {
        /// <summary>
        /// Per-element set of the names of ColorTo runs still in progress; the weak table lets an
        /// element be collected without removing its entry.
        /// </summary>
        static readonly ConditionalWeakTable<VisualElement, HashSet<string>> ColorToNames =
            new ConditionalWeakTable<VisualElement, HashSet<string>>();
        /// <summary>
        /// Calls before for every item in order, then starts each item's action after its index
        /// times delaySeconds, and completes when all actions have finished. With delaySeconds 0.1,
        /// the third item (index 2) starts at 0.2 s.
        /// </summary>
        public static async Task Stagger<T>(this IEnumerable<T> items, double delaySeconds,
            Func<T, int, Task> action, Action<T, int>? before = null)
        {
            var i = 0;

            if (before != null)
            {
                foreach (var item in items)
                {
                    before(item, i++);
                }
            }

            // Task.WhenAll enumerates this, so all the delays start together and each offset comes
            // only from the index.
            var tasks = items.Select(async (t, i) =>
            {
                // Each task completes once its action has finished.
                await Task.Delay(TimeSpan.FromSeconds(i * delaySeconds));
                await action(t, i);
            });
            await Task.WhenAll(tasks);
        }
        
        public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback,
            uint length = 250, Easing? easing = null)
        {
            // Blends each channel linearly: with from R 0.2, to R 1.0 and t 0.5, R is 0.2 + 0.5 ×
            // 0.8 = 0.6.
            Color ColorFunc(double t) => Color.FromRgba(fromColor.R + t * (toColor.R - fromColor.R),
                fromColor.G + t * (toColor.G - fromColor.G),
                fromColor.B + t * (toColor.B - fromColor.B),
                fromColor.A + t * (toColor.A - fromColor.A));

            // A fresh name per call keeps concurrent ColorTo runs on one element apart.
            var name = Guid.NewGuid().ToString();
            var names = ColorToNames.GetOrCreateValue(self);
            lock (names) names.Add(name);
            var task = ColorAnimation(self, name, ColorFunc, callback, length, easing);
            // The continuation may run on another thread, hence the lock; it drops the name once
            // the run ends or is aborted.
            task.ContinueWith(_ => { lock (names) names.Remove(name); });
            return task;
        }

        /// <summary>
        /// Runs two colour interpolations with the same length and easing, each reporting to its
        /// own callback; CancelAnimation aborts both by their fixed names.
        /// </summary>
        public static Task<bool> ColorTwo(this VisualElement self, Color fromColor1, Color toColor1, Action<Color> callback1,
            Color fromColor2, Color toColor2, Action<Color> callback2,
            uint length = 250, Easing? easing = null)
        {
            Color ColorFunc1(double t) => Color.FromRgba(fromColor1.R + t * (toColor1.R - fromColor1.R),
                fromColor1.G + t * (toColor1.G - fromColor1.G),
                fromColor1.B + t * (toColor1.B - fromColor1.B),
                fromColor1.A + t * (toColor1.A - fromColor1.A));
            
            Color ColorFunc2(double t) => Color.FromRgba(fromColor2.R + t * (toColor2.R - fromColor2.R),
                fromColor2.G + t * (toColor2.G - fromColor2.G),
                fromColor2.B + t * (toColor2.B - fromColor2.B),
                fromColor2.A + t * (toColor2.A - fromColor2.A));

            var task1 = ColorAnimation(self, "ColorTo1", ColorFunc1, callback1, length, easing);
            var task2 = ColorAnimation(self, "ColorTo2", ColorFunc2, callback2, length, easing);
            
            // Reports true when either animation was cancelled.
            return Task.WhenAll(new []{task1, task2}).ContinueWith(t => t.Result.Any(c => c));
        }
        
        /// <summary>
        /// Aborts the fixed-name colour animations and every ColorTo run recorded for the element.
        /// </summary>
        public static void CancelAnimation(this VisualElement self)
        {
            self.AbortAnimation("ColorTo");
            self.AbortAnimation("ColorTo1");
            self.AbortAnimation("ColorTo2");
            if (ColorToNames.TryGetValue(self, out var names))
            {
                string[] pending;
                // Takes a snapshot under the lock, so names removed by abort-triggered
                // continuations cannot disturb the loop.
                lock (names) pending = names.ToArray();
                foreach (var name in pending)
                    self.AbortAnimation(name);
            }
        }
        
        /// <summary>
        /// Turns the callback-based Animate into a task by feeding the finished callback's flag
        /// into the completion source.
        /// </summary>
        static Task<bool> ColorAnimation(VisualElement element, string name, Func<double, Color> transform, Action<Color> callback, uint length, Easing? easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();
 
            // 16 is the frame interval in milliseconds; length is the total duration in
            // milliseconds.
            element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Animates a vertical offset and passes each value to callback, which has to perform the
        /// scroll itself.
        /// </summary>
        public static Task<bool> ScrollToYAnimated(this VisualElement self, double fromY, double toY, Action<double> callback, uint length = 250, Easing? easing = null)
        {
            // With fromY 100 and toY 300, progress 0.25 gives 150.
            double ScrollYFunc(double y) => fromY + y * (toY - fromY);

            return ScrollToYAnimation(self, "ScrollToY", ScrollYFunc, callback, length, easing);
        }	
	
        public static void CancelScrollAnimation(this VisualElement self)
        {
            self.AbortAnimation("ScrollToY");
        }
        
        static Task<bool> ScrollToYAnimation(VisualElement element, string name, Func<double, double> transform, Action<double> callback, uint length, Easing? easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();
 
            element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }
        
        /// <summary>
        /// Calls updateAction with the view and the current value on each frame, then completes
        /// with the finished callback's flag.
        /// </summary>
        public static Task<bool> AnimateTo(this VisualElement view, double start, double end, string name, Action<VisualElement, double> updateAction, uint length = 250, Easing? easing = null)
        {
            if(easing == null)
                easing = Easing.Linear;

            var tcs = new TaskCompletionSource<bool>();

            // The frame callback holds the view only weakly; once the view is collected, updates
            // are skipped.
            var weakView = new WeakReference<VisualElement>(view);
            var animation = new Animation(
                f =>
                {
                    if (!weakView.TryGetTarget(out var v))
                        return;
                    updateAction(v, f);
                }, start, end, easing);

            animation.Commit(view, name, 16, length, finished: (f, a) => tcs.SetResult(a));

            return tcs.Task;
        }

        /// <summary>
        /// Animates HeightRequest from its current value to height.
        /// </summary>
        public static Task<bool> HeightRequestTo(this VisualElement view, double height, uint length = 250, Easing? easing = null)
        {
            return view.AnimateTo(view.HeightRequest, height, "HeightRequestTo", (v, value) => v.HeightRequest = value,
                length, easing);
        }
    }
#pragma warning restore IDE1006
}
