/*
 * Holds one platform's mandatory and optional System.Version thresholds plus a store URL.
 */
using System;

namespace BraraRen.DTO.AppVersion
{
    public record AppPlatformVersionState
    {
        public Version MandatoryVersion { get; set; }
        public Version OptionalVersion { get; set; }
        public string StoreUrl { get; set; }
    }
}
