namespace BraraRen.Mobile.Core.Services.Core.CompiledRegex;

using System.Text.RegularExpressions;

/// <summary>
/// Describes a factory for obtaining compiled regular expressions.
/// </summary>
public interface ICompiledRegexProvider
{
    /// <summary>
    /// Gets a compiled regex.
    /// </summary>
    /// <param name="regex">The source regular expression.</param>
    /// <returns>The compiled regex.</returns>
    Regex Get(string regex);
}
