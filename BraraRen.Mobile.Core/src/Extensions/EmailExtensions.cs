using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace BraraRen.Mobile.Core.Extensions;

public static class EmailExtensions
{
    /// <summary>
    /// Checks if a given string is a valid email address.
    /// </summary>
    /// <param name="email">E-mail address to check.</param>
    /// <returns><c>true</c> if it meets query, otherwise <c>false</c>.</returns>
    public static bool IsValidEmail(this string email)
    {
        // Null, empty and whitespace-only input is rejected before any regex work.
        if (string.IsNullOrWhiteSpace(email))
            return false;

        try
        {
            // Normalize the domain
            email = Regex.Replace(email, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
        }
        catch (RegexMatchTimeoutException) // This is needed to resolve SonarQube warning
        {
            return false;
        }
        catch (ArgumentException) // This is needed to resolve SonarQube warning
        {
            // IdnMapping.GetAscii throws ArgumentException for a domain it cannot convert, which
            // is treated as invalid.
            return false;
        }

        try
        {
            return Regex.IsMatch(
                email,
                @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                RegexOptions.IgnoreCase,
                TimeSpan.FromMilliseconds(250)
            );
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
    }

    /// <summary>
    ///     Maps the domain part of the specified <paramref name="match" /> to its ASCII form.
    ///     It uses <see cref="IdnMapping" /> to convert internationalized domain names.
    ///     Example
    ///     <code>
    ///  string normalized = DomainMapper(Match match);
    ///  </code>
    /// </summary>
    internal static string DomainMapper(Match match)
    {
        // IdnMapping class with default property values.
        var idn = new IdnMapping();

        var domainName = idn.GetAscii(match.Groups[2].Value);

        // Group 1 is the @ itself, so the result keeps it in front of the converted domain.
        return match.Groups[1].Value + domainName;
    }
}
