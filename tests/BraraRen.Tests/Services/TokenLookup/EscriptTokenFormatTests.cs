using System;
using BraraRen.Mobile.Core.Services.TokenLookup;
using Serilog;

namespace BraraRen.Tests.Services.TokenLookup;

/// <summary>
/// The eScript check behind typing, pasting and opening a token: a bare token, or an https link
/// whose last segment is the token; the token is what the lookup is given.
/// </summary>
public class EscriptTokenFormatTests
{
    [Theory]
    [InlineData("2K7QH3R9WX4PL8TZ", "2K7QH3R9WX4PL8TZ")]
    [InlineData("https://ausscripts.erx.com.au/scripts/2K7QH3R9WX4PL8TZ", "2K7QH3R9WX4PL8TZ")]
    [InlineData("ABCDEFGHIJKLMN-12", "ABCDEFGHIJKLMN-12")]
    [InlineData("http://ausscripts.erx.com.au/scripts/2K7QH3R9WX4PL8TZ", null)]
    [InlineData("2K7QH3R9WX4PL", null)]
    [InlineData("2K7QH3R9WX4PL8TZ2K7QH", null)]
    [InlineData("2K7QH3R9 WX4PL8TZ", null)]
    [InlineData("", null)]
    public void Only_a_token_or_an_https_link_to_one_passes(string text, string token)
    {
        var service = new TokenLookupService(new Lazy<ILogger>(() => new LoggerConfiguration().CreateLogger()), null, null, null);

        Assert.Equal(token != null, service.CouldBeValidEscript(text, out var found));
        Assert.Equal(token, found);
    }
}
