/*
 * Describes an optional pharmacy-change alert: None gives a hidden one and With a shown one with
 * the given message and a default title.
 */
using System.Text.Json.Serialization;

namespace BraraRen.Mobile.Core.Services.Order;

public record class ChangeOrderStoreWarning
{
    [JsonInclude]
    public bool ShowAlert { get; set; }
    [JsonInclude]
    public string Title { get; set; }
    [JsonInclude]
    public string Message { get; set; }

    /// <summary>
    /// Title and Message stay null here, and each access builds a new instance.
    /// </summary>
    public static ChangeOrderStoreWarning None => new()
    {
        ShowAlert = false,
    };

    public static ChangeOrderStoreWarning With(string message, string title = "Change Pharmacy?")
    {
        return new ChangeOrderStoreWarning
        {
            ShowAlert = true,
            Message = message,
            Title = title,
        };
    }
}
