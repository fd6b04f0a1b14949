namespace BraraRen.Mobile.Core.Services.Core.LifecycleNotifier;

using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using BraraRen.Mobile.Core.Services.Core.LifecycleNotifier.Models;

/// <summary>
/// Describes common application Suspend, Re-Activate, and Resume Behaviors.
/// </summary>
/// <remarks>Traditionally, these are supplied through Xamarin.Forms behavior, but
/// for a stop gap approach, this fit, as platform suspend / continue events are not
/// currently implemented or wired.</remarks>
public interface ILifecycleNotifier
{
    /// <summary>
    /// Gets an Observable that produces an item when a suspend event,
    /// However this is defined in the platform, occurs.
    /// </summary>
    /// <value>The suspend signal.</value>
    IObservable<Unit> Suspend { get; }

    /// <summary>
    /// Gets an observable that produces an item when an app resume
    /// event occurs.
    /// </summary>
    /// <value>The resume signal.</value>
    IObservable<LifecycleResume> Resume { get; }

    /// <summary>
    /// <para>Records that a suspend signal has occurred. This is used to
    /// employ various behaviors that cannot be captured through Forms behavior,
    /// such as inactivity timers and session timers.</para>
    /// </summary>
    void RecordSuspend();

    /// <summary>
    /// <para>Records that a resume signal has occurred (for whatever reason).</para>
    /// </summary>
    void RecordResume();
}
