/*
 * Caches Regex objects by pattern string, so each distinct pattern is built only once, compiled
 * and case-insensitive, and later Get calls reuse it.
 */
using BraraRen.Mobile.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Core.CompiledRegex;

public class CompiledRegexProvider
        : ServiceBase<CompiledRegexProvider>, ICompiledRegexProvider
{
    private readonly Dictionary<string, Regex> _regexes = new();

    public CompiledRegexProvider(Lazy<ILogger> loggerFactory)
        : base(loggerFactory)
    { }

    public Regex Get(string regexStr)
    {
        if (!_regexes.TryGetValue(regexStr, out Regex regex))
        {
            Logger.Information("Registering compiled regex {Regex}", regexStr);
            // Every cached regex uses these options, so callers cannot choose other flags for a
            // pattern.
            regex = new Regex(regexStr, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            _regexes[regexStr] = regex;
        }
        return regex;
    }
}
