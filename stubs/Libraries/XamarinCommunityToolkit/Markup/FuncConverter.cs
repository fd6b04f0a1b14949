// Stand-in for Xamarin.CommunityToolkit.Markup: value converters made from functions.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public class FuncConverter<TSource, TDest> : IValueConverter
    {
        readonly Func<TSource, TDest> convert;
        readonly Func<TDest, TSource> convertBack;

        public FuncConverter(Func<TSource, TDest> convert = null, Func<TDest, TSource> convertBack = null)
        {
            this.convert = convert;
            this.convertBack = convertBack;
        }

        // Without a function the value passes through unchanged; a null value reaches the function
        // as default(TSource).
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => convert == null ? value : convert(value == null ? default : (TSource)value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => convertBack == null ? value : convertBack(value == null ? default : (TDest)value);
    }

    public class FuncConverter<TSource> : FuncConverter<TSource, object>
    {
        public FuncConverter(Func<TSource, object> convert = null, Func<object, TSource> convertBack = null)
            : base(convert, convertBack)
        {
        }
    }
}
