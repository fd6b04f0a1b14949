/*
 * Record pairing a debug action's title with an async action that returns an object.
 */
using System;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.DebugContent;

public record MagicDebugActionBase(string Title, Func<Task<object>> CoreAction);
