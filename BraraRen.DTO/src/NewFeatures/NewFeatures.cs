using System.Collections.Generic;
using System;

namespace BraraRen.DTO.NewFeatures
{
    /// <summary>
    /// Response from get new feature sets query
    /// </summary>
    public record GetNewFeatureSetsResponseDTO
    {
        /// <summary>
        /// True if the latest new feature has not yet been displayed to the customer
        /// </summary>
        public bool PresentLatest { get; set; }

        /// <summary>
        /// The set of new features
        /// </summary>
        public List<NewFeatureSetDTO> FeatureSets { get; init; } = new();
    }

    /// <summary>
    /// Request to set a feature set as seen
    /// </summary>
    public record SetSeenFeatureSetRequestDTO
    {
        /// <summary>
        /// The identifier of the feature set to mark as seen
        /// </summary>
        public string FeatureSetIdentifier { get; set; } = null!;
    }

    /// <summary>
    /// A set of new features
    /// </summary>
    public record NewFeatureSetDTO
    {
        /// <summary>
        /// Value sent back in SetSeenFeatureSetRequestDTO to mark this set as seen.
        /// </summary>
        public string Identifier { get; init; } = null!;

        public string Title { get; init; } = null!;

        /// <summary>
        /// Carries its offset, so sets from different time zones still compare as instants.
        /// </summary>
        public DateTimeOffset Timestamp { get; init; }

        public List<NewFeatureDTO> Features { get; init; } = new();

        /// <summary>
        /// Defaults to 1.0.0 on both platforms, so a set that names no minimum version is offered
        /// to every app version.
        /// </summary>
        public MinAppVersion MinVersion { get; init; } = new() { iOS = new Version(1, 0, 0), Android = new Version(1, 0, 0) };

        /// <summary>
        /// Optional; null when the set gives nothing to show after its features.
        /// </summary>
        public string? Then { get; init; }
    }

    public record MinAppVersion
    {
        /// <summary>
        /// Left null by default; only the MinVersion default on NewFeatureSetDTO fills it, so a
        /// MinAppVersion built elsewhere must set both versions.
        /// </summary>
        public Version iOS { get; init; } = null!;

        public Version Android { get; init; } = null!;
    }

    /// <summary>
    /// A new feature
    /// </summary>
    public record NewFeatureDTO
    {
        public string Identifier { get; init; } = null!;

        public string? Title { get; init; }

        public NewFeatureContentDTO? Content { get; init; }

        public NewFeatureImageDTO? Image { get; init; }

        public NewFeatureStyleDTO? Style { get; init; }
    }

    /// <summary>
    /// The content of a new feature
    /// </summary>
    public record NewFeatureContentDTO
    {
        public string? Introduction { get; init; }

        /// <summary>
        /// Starts empty rather than null, so callers can iterate it without a null check.
        /// </summary>
        public List<string> BulletPoints { get; init; } = new();

        public string? Conclusion { get; init; }
    }

    /// <summary>
    /// The image of a new feature
    /// </summary>
    public record NewFeatureImageDTO
    {
        public string ImageUrl { get; init; } = null!;
    }

    /// <summary>
    /// The style of a new feature
    /// </summary>
    public record NewFeatureStyleDTO
    {
        /// <summary>
        /// Optional; null when the feature gives no background color.
        /// </summary>
        public string? BackgroundColor { get; init; }
    }
}
