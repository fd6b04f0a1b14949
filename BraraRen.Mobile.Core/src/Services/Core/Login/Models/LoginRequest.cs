/*
 * The alias makes the config type resolve to AuthClient.AuthClient.Models.LoginConfig, wrapped as
 * a request answered by LoginResponse.
 */
using Authentication = BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient;

namespace BraraRen.Mobile.Core.Services.Core.Login.Models;

public record LoginRequest(Authentication.AuthClient.Models.LoginConfig LoginConfig) : IRequest<LoginResponse>;
