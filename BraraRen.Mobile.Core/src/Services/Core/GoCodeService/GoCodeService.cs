/*
 * Keeps an in-memory set of go-codes, each a kind and a code, and lets callers parse, stash, peek
 * at and remove them. TryPush parses a raw string, keeps the origin only when it is "branch" or
 * "direct", and stashes the result. Take finds a code the same way Peek does and then removes it
 * from the set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Serilog;
using Serilog.Context;

#nullable enable

namespace BraraRen.Mobile.Core.Services.Core.GoCodeService
{
    public class GoCodeService : ServiceBase<GoCodeService>, IGoCodeService
    {
        /// <summary>
        /// Stays null until the first Push, so Peek and Take return null before then. Record value
        /// equality means an equal Kind, Code and Origin is stored only once.
        /// </summary>
        private HashSet<GoCode> _stash;

        public GoCodeService(Lazy<ILogger> loggerFactory) : base(loggerFactory) { }

        /// <summary>
        /// HashSet order is unspecified, so "first" means any match. The kind comparison is
        /// case-sensitive, and TryParse stores Kind uppercased.
        /// </summary>
        public GoCode? Peek(string? kind = null)
        {
            if (_stash == null) return null;

            if (kind != null) return _stash.FirstOrDefault(c => c.Kind == kind);

            return _stash.FirstOrDefault();
        }

        public void Push(GoCode code)
        {
            if (_stash == null) _stash = new HashSet<GoCode>();

            _stash.Add(code);
        }

        public GoCode? Take(string? kind = null)
        {
            if (_stash == null) return null;

            var it = Peek(kind);
            if (it != null)
            {
                _stash.Remove(it);
            }
            return it;
        }

        public bool TryPush(string origin, string value, out GoCode code)
        {
            code = default;
            
            if (!GoCode.TryParse(value, out var c))
            {
                return false;
            }

            // Any other origin leaves the default "unset"; `with` builds a copy carrying the new
            // Origin.
            if (origin is "branch" or "direct") c = c with { Origin = origin };

            code = c;
            Push(code);
            return true;
        }
    }

    public record GoCode(string Kind, string Code)
    {
        public string Origin { get; init; } = "unset";

        public static bool TryParse(string? input, [NotNullWhen(true)] out GoCode result)
        {
            result = default;
            if (string.IsNullOrEmpty(input)) return false;
            // Splits at the first '-' only. For example, "ab - 12-3" gives Kind "AB" and Code
            // "12-3", and "ab-" gives an empty Code. With no '-' there is one part, so parsing
            // fails.
            var split = input.Split('-', 2).Select(s => s.Trim()).ToArray();
            if (split == null || split.Length != 2) return false;
            result = new GoCode(split[0].ToUpper(), split[1]);
            
            return true;
        }

        public override string ToString()
        {
            // Rebuilds the "KIND-CODE" form without the trimmed spaces.
            return $"{Kind}-{Code}";
        }
    }
}
