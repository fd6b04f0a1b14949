namespace BraraRen.Mobile.Core.Services.TestToken
{
	/// <summary>
	/// This service provides viewmodels with an easy way to fetch test tokens
	/// </summary>
	public interface ITestTokenService
	{
		/// <summary>
		/// Both calls are synchronous and keyed by a token type string.
		/// </summary>
		string GetToken(string type);

		string GetTokenUrl(string type);
	}
}
