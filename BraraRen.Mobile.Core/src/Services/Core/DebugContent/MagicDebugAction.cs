/*
 * Adapts a Func<Task> to the base's Func<Task<object>>. CoreAction awaits the constructor's Action
 * and then returns true. Replacing Action later through init does not change what CoreAction runs.
 */
using System;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.DebugContent
{
    public record MagicDebugAction(string Title, Func<Task> Action)
            : MagicDebugActionBase(Title, async () =>
            {
                await Action();
                return true;
            })
    {
        public Func<Task> Action { get; init; } = Action;
    }
}
