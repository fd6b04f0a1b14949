/*
 * Builds a T from a configuration section by setting each public property to the string stored
 * under "section:PropertyName", then caches it per section key so later calls return the same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Extensions.Configuration;

namespace BraraRen.Mobile.Core.Extensions;

public static class ConfigurationUnpackExtensions
{
    private static readonly Dictionary<string, object> _configCache = new();

    public static T UnpackTo<T>(this IConfiguration configuration, string sectionKey)
        where T : new()
    {
        // An entry cached under this key with another type is rebuilt and replaces it.
        if (_configCache.TryGetValue(sectionKey, out var cached) == false || cached is not T typed)
        {
            typed = new();

            foreach (var prop in typed.GetType().GetProperties())
            {
                try
                {
                    var val = configuration[$"{sectionKey}:{prop.Name}"];
                    prop.SetValue(typed, val);
                }
                catch (Exception ex) { }
            }

            _configCache[sectionKey] = typed;
        }

        return typed!;
    }
}
