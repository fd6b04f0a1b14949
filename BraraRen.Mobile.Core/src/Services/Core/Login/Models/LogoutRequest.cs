/*
 * FromLoggedInState defaults to true; optional Before and After async callbacks default to null.
 */
namespace BraraRen.Mobile.Core.Services.Core.Login.Models;

public record LogOutRequest(bool FromLoggedInState = true, Func<Task>? Before = null, Func<Task>? After = null) :
    IRequest<LogOutResponse>;
