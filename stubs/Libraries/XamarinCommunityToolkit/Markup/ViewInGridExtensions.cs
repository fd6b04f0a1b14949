// Stand-in for Xamarin.CommunityToolkit.Markup: a view's Grid row and column, by number or by an enum
// that names the rows/columns.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ViewInGridExtensions
    {
        public static TView Row<TView>(this TView view, int row) where TView : View
        {
            Grid.SetRow(view, row);
            return view;
        }

        public static TView Row<TView>(this TView view, int row, int span) where TView : View
            => view.Row(row).RowSpan(span);

        public static TView RowSpan<TView>(this TView view, int span) where TView : View
        {
            Grid.SetRowSpan(view, span);
            return view;
        }

        public static TView Column<TView>(this TView view, int column) where TView : View
        {
            Grid.SetColumn(view, column);
            return view;
        }

        public static TView Column<TView>(this TView view, int column = 0, int columnSpan = 1) where TView : View
            => view.Column(column).ColumnSpan(columnSpan);

        public static TView ColumnSpan<TView>(this TView view, int span) where TView : View
        {
            Grid.SetColumnSpan(view, span);
            return view;
        }

        public static TView Row<TView, TRow>(this TView view, TRow row) where TView : View where TRow : Enum
            => view.Row(Convert.ToInt32(row));

        // From the first row to the last row, both included.
        public static TView Row<TView, TRow>(this TView view, TRow first, TRow last) where TView : View where TRow : Enum
            => view.Row(Convert.ToInt32(first), Convert.ToInt32(last) - Convert.ToInt32(first) + 1);

        public static TView Column<TView, TColumn>(this TView view, TColumn column) where TView : View where TColumn : Enum
            => view.Column(Convert.ToInt32(column));

        public static TView Column<TView, TColumn>(this TView view, TColumn first, TColumn last) where TView : View where TColumn : Enum
            => view.Column(Convert.ToInt32(first), Convert.ToInt32(last) - Convert.ToInt32(first) + 1);
    }
}
