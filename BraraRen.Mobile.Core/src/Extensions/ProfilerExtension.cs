/*
 * Wraps code in MiniProfiler steps named after the calling site. The name is the caller's file
 * name without extension, or in one helper the receiver's runtime type name, followed by the
 * calling member name; CallerFilePath and CallerMemberName supply both. The ProfileMethodStep
 * helpers return the open Timing for the caller to dispose. The Profile overloads open a step, run
 * the delegate inside it, pass its result through, and dispose the step when the delegate returns
 * or throws.
 */
using StackExchange.Profiling;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class ProfilerExtension
    {
        /// <summary>
        /// The step stays open until the caller disposes the returned Timing, typically in a using
        /// block; a call from Foo.cs inside Bar is named "Foo.Bar".
        /// </summary>
        public static Timing ProfileMethodStep(this object o, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            return MiniProfiler.Current.Step($"{fileName}.{methodName}");
        }

        /// <summary>
        /// Names the step after o's runtime type, so a call on a derived instance uses the derived
        /// class name; filePath is accepted but not used, and o must not be null because GetType is
        /// called on it.
        /// </summary>
        public static Timing ProfileMethodStepWithClassName<T>(this T o, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            var className = o.GetType().Name;
            return MiniProfiler.Current.Step($"{className}.{methodName}");
        }

        public static async Task<T> Profile<T>(this object o, string description, Func<Task<T>> task, [CallerFilePath] string filePath=null, [CallerMemberName] string methodName=null)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            // Disposal comes at the end of the method, after the await, so the step times the
            // whole asynchronous task rather than only its synchronous start; description "load"
            // from Foo.cs in Bar gives "Foo.Bar (load)".
            using var timing = MiniProfiler.Current.Step($"{fileName}.{methodName} ({description})");
            return await task();
        }

        public static async Task Profile(this object o, string description, Func<Task> task, [CallerFilePath] string filePath=null, [CallerMemberName] string methodName=null)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            using var timing = MiniProfiler.Current.Step($"{fileName}.{methodName} ({description})");
            await task();
        }

        /// <summary>
        /// When description is null the name ends in empty parentheses, such as "Foo.Bar ()",
        /// because interpolating null yields an empty string.
        /// </summary>
        public static void Profile(this object o, Action task, [CallerArgumentExpression("task")] string description = null, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName=null)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            using var timing = MiniProfiler.Current.Step($"{fileName}.{methodName} ({description})");
            task();
        }
        
        public static T Profile<T>(this object o, Func<T> task, [CallerArgumentExpression("task")] string description = null, [CallerFilePath] string filePath=null, [CallerMemberName] string methodName=null)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            using var timing = MiniProfiler.Current.Step($"{fileName}.{methodName} ({description})");
            return task();
        }
        
        /// <summary>
        /// Takes the description explicitly as the first argument; a string passed before the
        /// delegate binds here instead of to the overloads with an optional description.
        /// </summary>
        public static void Profile(this object o, string description, Action task, [CallerFilePath] string filePath=null, [CallerMemberName] string methodName=null)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            using var timing = MiniProfiler.Current.Step($"{fileName}.{methodName} ({description})");
            task();
        }
        
        public static T Profile<T>(this object o, string description, Func<T> task, [CallerFilePath] string filePath=null, [CallerMemberName] string methodName=null)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            using var timing = MiniProfiler.Current.Step($"{fileName}.{methodName} ({description})");
            return task();
        }
    }
}
