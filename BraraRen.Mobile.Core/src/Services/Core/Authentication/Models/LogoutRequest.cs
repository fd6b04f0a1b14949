/*
 * Logout options: whether pre-logout actions run, plus optional before and after callbacks.
 */
using System;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.Models
{
    public record LogoutRequest(bool FromLoggedInState = true, Func<Task>? Before = null, Func<Task>? After = null)
    {
        
    }
}
