/*
 * Bundles a platform, its version, its version state, and mandatory and optional update flags and
 * alerts.
 */
using System;

namespace BraraRen.DTO.AppVersion
{
    public record AppVersionStatusSummaryDTO
    {
        public string Platform { get; set; }
        /// <summary>
        /// Kept as a string, unlike the Version-typed fields of PlatformState.
        /// </summary>
        public string Version { get; set; }
        public AppPlatformVersionState PlatformState { get; set; }
        public bool MandatoryUpdateAvailable { get; set; }
        public bool OptionalUpdateAvailable { get; set; }
        public AlertDTO MandatoryAlert { get; set; }
        public AlertDTO OptionalAlert { get; set; }
    }
}
