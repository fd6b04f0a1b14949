// Stand-in for Xamarin.CommunityToolkit.Markup: grid lengths and row/column definitions, listed in
// order or named by an enum whose values are 0, 1, 2, ... in that order.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class GridRowsColumns
    {
        public static GridLength Auto => GridLength.Auto;

        public static GridLength Star => GridLength.Star;

        public static GridLength Stars(double value) => new GridLength(value, GridUnitType.Star);

        public static class Rows
        {
            public static RowDefinitionCollection Define(params GridLength[] heights)
            {
                var rows = new RowDefinitionCollection();
                foreach (var height in heights)
                    rows.Add(new RowDefinition { Height = height });
                return rows;
            }

            public static RowDefinitionCollection Define<TEnum>(params (TEnum name, GridLength height)[] rows) where TEnum : Enum
                => Define(InEnumOrder(rows));
        }

        public static class Columns
        {
            public static ColumnDefinitionCollection Define(params GridLength[] widths)
            {
                var columns = new ColumnDefinitionCollection();
                foreach (var width in widths)
                    columns.Add(new ColumnDefinition { Width = width });
                return columns;
            }

            public static ColumnDefinitionCollection Define<TEnum>(params (TEnum name, GridLength width)[] columns) where TEnum : Enum
                => Define(InEnumOrder(columns));
        }

        static GridLength[] InEnumOrder<TEnum>((TEnum name, GridLength length)[] definitions) where TEnum : Enum
        {
            var lengths = new GridLength[definitions.Length];
            for (var i = 0; i < definitions.Length; i++)
            {
                if (Convert.ToInt32(definitions[i].name) != i)
                    throw new ArgumentException(
                        $"{typeof(TEnum).Name}.{definitions[i].name} is defined at position {i}, but its value is {Convert.ToInt32(definitions[i].name)}.");
                lengths[i] = definitions[i].length;
            }
            return lengths;
        }
    }
}
