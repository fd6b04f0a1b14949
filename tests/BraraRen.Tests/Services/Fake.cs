/*
 * Implements a recording fake on top of DispatchProxy. DispatchProxy.Create builds a subclass of
 * Fake<T> that implements T, so every interface call lands in Invoke. Invoke logs the method name
 * and arguments, then answers through a handler registered by name, or else with a default shaped
 * to the return type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace BraraRen.Tests;

/// <summary>
/// A recording fake of any interface: calls are logged with their arguments, answers come from
/// On(name, ...) handlers, and anything unhandled returns a completed task or the default value.
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    /// <summary>
    /// Keyed by method name alone, so overloads share one handler and a later On for the same name
    /// replaces the earlier one.
    /// </summary>
    private readonly Dictionary<string, Func<object?[], object?>> _handlers = new();
    public List<(string Name, object?[] Args)> Calls { get; } = new();
    public T Object => (T)(object)this;

    /// <summary>
    /// The double cast is needed because the generated proxy is typed as T, not as Fake&lt;T&gt;.
    /// </summary>
    public static Fake<T> Create() => (Fake<T>)(object)DispatchProxy.Create<T, Fake<T>>();

    public Fake<T> On(string name, Func<object?[], object?> answer) { _handlers[name] = answer; return this; }

    public IEnumerable<object?[]> CallsTo(string name) => Calls.Where(c => c.Name == name).Select(c => c.Args);

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        args ??= Array.Empty<object?>();
        Calls.Add((method!.Name, args));
        var type = method.ReturnType;
        if (_handlers.TryGetValue(method.Name, out var answer))
        {
            // A handler may return a plain value, which is wrapped to match a Task or Task<>
            // return type; a returned Task passes through as is.
            var result = answer(args);
            if (type == typeof(Task) && result is not Task) return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>) && result is not Task)
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { result });
            return result;
        }
        if (type == typeof(Task)) return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var inner = type.GetGenericArguments()[0];
            // For Task<int>, for example, this yields Task.FromResult(0); a reference result type
            // gives a task of null.
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(inner)
                .Invoke(null, new[] { inner.IsValueType ? Activator.CreateInstance(inner) : null });
        }
        // void and reference return types give null.
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}
