/*
 * Rebuilds a grid's row definitions from the row indices its children occupy, and offers a counter
 * for handing out consecutive row numbers.
 */
using System.Linq;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Extensions.Controls.Grid
{
	public static class GridRowExtensions
	{
		public static Xamarin.Forms.Grid AutoStackRows(this Xamarin.Forms.Grid g)
		{
			var dict = g.Children.GroupBy(Xamarin.Forms.Grid.GetRow).ToDictionary(x => x.Key, x => x);
			// Requires at least one child, since Max throws on an empty key set.
			var rows = dict.Keys.Max();

			g.RowDefinitions.Clear();

			for (var i = 0; i <= rows; i++)
			{
				var exists = dict.TryGetValue(i, out var col);

				// A row is Star when any child in it fills and expands vertically. Otherwise it is
				// Auto, including empty rows such as row 1 when children sit only in rows 0 and 2.
				var isEveryFill = exists &&
				                  col.Any(c => c.VerticalOptions.Alignment == LayoutAlignment.Fill && c.VerticalOptions.Expands == true);

				g.RowDefinitions.Add(new RowDefinition { Height = isEveryFill ? GridLength.Star : GridLength.Auto });
			}

			return g;
		}
	}

	public class Rower
	{
		private int _current;
		/// <summary>
		/// Pre-increments, so the first Next returns 1 and Curr is 0 until then.
		/// </summary>
		public int Next() => ++_current;
		public int Curr() => _current;
	}
}
