/*
 * Converts structured text spans into a Xamarin.Forms FormattedString. Each span's formatting kind
 * maps to a font family and italic attribute, and its colour and size are applied when set. The
 * list overload wraps the spans in a StructuredTextDTO and reuses the same conversion.
 */
using System.Collections.Generic;
using System.Linq;
using BraraRen.DTO.StructuredText;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Extensions
{
	public static class StructuredTextExtensions
	{
		public static Xamarin.Forms.FormattedString ToFormattedString(this StructuredTextDTO structuredText, bool newLinesBetweenSpans = false)
		{
			var formattedString = new FormattedString();

			foreach (var span in structuredText.Spans)
			{
				var fontFamily = GetFontFamilyForFormattingKind(span.Formatting);
				var formattedSpan = new Xamarin.Forms.Span
				{
					FontFamily = fontFamily,
					Text = span.Text + (newLinesBetweenSpans ? "\r\n\r\n" : "")
				};

				// Boldness comes only from the Semibold font family, so just the italic kinds set
				// a font attribute.
				if (span.Formatting is FormattingKind.Italic or FormattingKind.BoldItalic)
				{
					formattedSpan.FontAttributes = FontAttributes.Italic;
				}

				if (span.Colour is not null)
				{
					// Colour must be a hex string that Color.FromHex can parse.
					formattedSpan.TextColor = Color.FromHex(span.Colour);
				}

				if (span.FontSize.HasValue)
					formattedSpan.FontSize = span.FontSize.Value;

				formattedString.Spans.Add(formattedSpan);
			}

			if (formattedString.Spans.Any())
			{
				// Removes the trailing blank line from the last span, and also any leading
				// whitespace it has.
				formattedString.Spans.Last().Text = formattedString.Spans.Last().Text.Trim();
			}

			return formattedString;
		}

		public static Xamarin.Forms.FormattedString ToFormattedString(this List<SpanDefDTO> spans, bool newLinesBetweenSpans = false)
		{
			var st = StructuredTextDTO.Create(spans.ToArray());
			return ToFormattedString(st, newLinesBetweenSpans);
		}

		private static string GetFontFamilyForFormattingKind(FormattingKind kind)
		{
			switch (kind)
			{
				case FormattingKind.Normal:
					return "Regular";
				case FormattingKind.Bold:
					return "Semibold";
				case FormattingKind.Italic:
					return "Regular";
				case FormattingKind.BoldItalic:
					return "Semibold";
				case FormattingKind.Icon:
					return "fa6-regular";
				default:
					return "Regular";
			}
		}
	}
}
