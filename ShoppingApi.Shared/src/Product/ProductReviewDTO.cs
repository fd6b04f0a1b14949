/*
 * Describes one product review: author, numeric rating, text and an optional title.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Text.Json.Serialization;

public record ProductReviewDTO
{
    [JsonPropertyName("review_author")] public string ReviewAuthor { get; set; }

    [JsonPropertyName("review_rating")] public int ReviewRating { get; set; }

    [JsonPropertyName("review_text")] public string ReviewText { get; set; }

    /// <summary>
    /// Left out of written JSON when null, while the other three properties are always written and
    /// the rating reads as 0 if absent.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("review_title")]
    public string ReviewTitle { get; set; }
}
