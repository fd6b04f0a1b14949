/*
 * Pairs a login config with an outcome and optional authentication data of type T, which is
 * default(T) when not given.
 */
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient.Models;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.Models;
public record AuthenticationResult<T>(LoginConfig config,
                                        AuthenticationResultOutcome Outcome,
                                        T? AuthenticationData = default);
