/*
 * Builds formatted text as a list of spans, each carrying text, a formatting kind, and an optional
 * colour and size. Static helpers create individual spans, and StructuredTextDTO.Create gathers
 * them into a document.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.StructuredText; 

public static class Span
{
  public static List<SpanDefDTO> Concat(params SpanDefDTO[] args)
    => args.Where(x => x != null).ToList();

  public static SpanDefDTO Bold(string text, int? fontSize = null)
    => new SpanDefDTO { Formatting = FormattingKind.Bold, Text = text, FontSize = fontSize };
  
  public static SpanDefDTO Italic(string text)
    => new SpanDefDTO { Formatting = FormattingKind.Italic, Text = text };
  
  public static SpanDefDTO BoldItalic(string text)
    => new SpanDefDTO { Formatting = FormattingKind.BoldItalic, Text = text };

  public static SpanDefDTO Normal(string text)
    => new SpanDefDTO { Formatting = FormattingKind.Normal, Text = text };

  public static SpanDefDTO Icon(string text)
    => new SpanDefDTO { Formatting = FormattingKind.Icon, Text = text };

  public static SpanDefDTO Colour(this SpanDefDTO span, string colour)
  {
    span.Colour = colour;
    return span;
  }
  
  public static SpanDefDTO NewLine(int lines = 1) =>
    new SpanDefDTO { Text = string.Join("", Enumerable.Range(0, lines).Select(_ => Environment.NewLine)) };
}

public class SpanDefDTO
{
  public FormattingKind Formatting { get; set; }
  public string Text { get; set; }
  public string? Colour { get; set; }
  public int? FontSize { get; set; }
}

public class StructuredTextDTO
{
  public List<SpanDefDTO> Spans { get; set; } = new List<SpanDefDTO>();

  public static StructuredTextDTO Create(params SpanDefDTO[] args)
    => new StructuredTextDTO { Spans = Span.Concat(args) };
}
