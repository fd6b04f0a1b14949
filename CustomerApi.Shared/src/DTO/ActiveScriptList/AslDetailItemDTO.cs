/*
 * Records describing an active script list detail: a summary item extended with script counts, the
 * scripts themselves and their consents, where each consent carries an optional period and an
 * entity.
 */
using System;
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO.ActiveScriptList
{
    public record AslDetailItemDTO : CustomerAslSummaryItemDTO
    {
        public AslDetailItemDTO()
        {
        }
        /// <summary>
        /// Builds a detail item from an existing summary item, passing it to the base constructor
        /// so the inherited summary fields come from it, while the detail fields start at their
        /// defaults.
        /// </summary>
        public AslDetailItemDTO(CustomerAslSummaryItemDTO other) : base(other)
        {
            
        }

        public int ScriptsCount { get; set; }
        public int HiddenScriptsCount { get; set; }
        /// <summary>
        /// Starts as an empty list, so consents can be added without a null check.
        /// </summary>
        public List<AslConsentDTO> Consents { get; set; } = new();
        /// <summary>
        /// Has no initializer, so it stays null until set.
        /// </summary>
        public List<ASLPrescriptionDTO> Scripts { get; set; }
    }

    public record AslConsentDTO
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
        public string Policy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public string Provision { get; set; }
        public AslConsentPeriodDTO Period { get; set; }
        public AslConsentEntityDTO Entity { get; set; }
        public bool IsActive { get; set; }
        public string ConsentDescription { get; set; }
    }

    public record AslConsentPeriodDTO
    {
        /// <summary>
        /// Can be null.
        /// </summary>
        public DateTimeOffset? Start { get; init; }
        
        /// <summary>
        /// Can be null.
        /// </summary>
        public DateTimeOffset? End { get; init; }
    }

    public record AslConsentEntityDTO
    {
        public string Kind { get; init; }
        public string Identifier { get; init; }
        public string? Display { get; init; }
    }
}
