/*
 * Turns dictionaries and arbitrary objects into the immutable string-to-object dictionaries that
 * IAnalyticsService takes for events and identity. Objects are flattened into name/value pairs
 * from their public instance properties. The property list for each runtime type is cached in a
 * static dictionary, so reflection runs once per type.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace BraraRen.Mobile.Core.Services.Core.Analytics.Extensions
{
    public static class AnalyticsExtensions
    {
        /// <summary>
        /// Shared by every call and keyed by runtime type; each entry is filled on the first lookup
        /// for that type.
        /// </summary>
        private static readonly Dictionary<Type, List<System.Reflection.PropertyInfo>> _typeCache = new();

        public static void LogEvent(this IAnalyticsService analyticsService, string eventKey, Dictionary<string, string> eventData) =>
            analyticsService.LogEvent(eventKey, eventData.ToImmutableDictionary(x => x.Key, x => (object)x.Value));

        public static void Identify(this IAnalyticsService analyticsService, Dictionary<string, object> properties) =>
            analyticsService.Identify(properties.ToImmutableDictionary());

        public static void LogEvent(this IAnalyticsService analyticsService, string eventKey, object eventData)
        {
            // A null object logs the bare event with no data, whereas Identify below simply
            // returns when given null.
            if (eventData is null)
            {
                analyticsService.LogEvent(eventKey);
                return;
            }

            var dict = GetPropertiesDictionary(eventData);

            analyticsService.LogEvent(eventKey, dict);
        }

        public static void Identify(this IAnalyticsService analyticsService, object properties)
        {
            if (properties is null) return;

            var dict = GetPropertiesDictionary(properties);

            analyticsService.Identify(dict);
        }


        private static ImmutableDictionary<string, object> GetPropertiesDictionary(object eventData)
        {
            var type = eventData?.GetType();
            if (!_typeCache.TryGetValue(type, out var propertiesForType))
            {
                propertiesForType = type.GetProperties().ToList();
                _typeCache[type] = propertiesForType;
            }

            // A null property value is stored as the string "[null]". For example, new { Id = 5,
            // Name = (string)null } yields Id→5 and Name→"[null]".
            return ImmutableDictionary<string, object>.Empty
                .AddRange(propertiesForType.Select(x => new KeyValuePair<string, object>(x.Name, x.GetValue(eventData) ?? "[null]")));
        }
    }
}
