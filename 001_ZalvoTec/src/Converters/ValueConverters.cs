using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalvoTec.Converters
{
    /// <summary>
    /// Multiplies a number by the factor given as the parameter, e.g. a size into a font size.
    /// </summary>
    public class FactorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            System.Convert.ToDouble(value) * System.Convert.ToDouble(parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    /// <summary>
    /// Formats the value with the Func&lt;T, string&gt; given as the parameter.
    /// </summary>
    public class ToFormattedStringValueConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            ((Func<T, string>) parameter)((T) value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    /// <summary>
    /// Evaluates the Func&lt;T, bool&gt; given as the parameter on the value.
    /// </summary>
    public class BoolExpressionValueConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            ((Func<T, bool>) parameter)((T) value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    /// <summary>
    /// Picks a value of T for a bool through the Func&lt;bool, T&gt; given as the parameter.
    /// </summary>
    public class BoolValueConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            ((Func<bool, T>) parameter)((bool) value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
