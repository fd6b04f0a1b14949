/*
 * Describes where the app should navigate at launch: an absolute route under a fixed scheme, plus
 * optional parameters that can be read as key/value tuples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraRen.DTO.Navigation;

namespace BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models
{
    public class LaunchDestination
    {
        public static LaunchDestination ForAbsoluteRoute(string path, bool noNav = false, Dictionary<string, object>? ps = null)
        {
            return new LaunchDestination
            {
                Absolute = true,
                LaunchRoute = "brararen:///" + (noNav ? path : "BaseNavigationPage/" + path),
                Parameters = ps
            };
        }

        public Dictionary<string, object>? Parameters { get; set; }
        public bool Absolute { get; set; }

        public string LaunchRoute { get; set; }

        /// <summary>
        /// Returns an empty array for null or empty Parameters, so this getter never yields null.
        /// </summary>
        public (string Key, object Value)[]? PrismParameters
        {
            get
            {
                if (Parameters == null || !Parameters.Any())
                {
                    return Array.Empty<(string Key, object Value)>();
                }

                return Parameters?.Select(kvp => (kvp.Key, kvp.Value)).ToArray();
            }
        }

        public static LaunchDestination FromNavigationRequest(NavigationRequestDTO request)
        {
            var path = request.Route;
            var noNav = !request.EmbedInNavigationController;
            // A parameter object that is not a Dictionary is replaced by an empty dictionary.
            var ps = request.NavigationParameters as Dictionary<string, object> ?? new Dictionary<string, object>();
            return ForAbsoluteRoute(path, noNav, ps);
        }
    }
}
