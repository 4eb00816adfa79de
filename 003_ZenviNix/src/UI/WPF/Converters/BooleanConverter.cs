using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZenviNix.UI.WPF.Converters
{
    /// <summary>
    /// Converts a boolean value to a value of a specified type.
    /// </summary>
    public class BooleanConverter<T> : BaseConverter, IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanConverter{T}"/> class.
        /// </summary>
        /// <param name="trueValue">The true value.</param>
        /// <param name="falseValue">The false value.</param>
        public BooleanConverter(T trueValue, T falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        /// <summary>
        /// Gets or sets the value that is set when the boolean value is true.
        /// </summary>
        public T TrueValue { get; set; }

        /// <summary>
        /// Gets or sets the value that is set when the boolean value is false.
        /// </summary>
        public T FalseValue { get; set; }

        /// <summary>
        /// Converts a boolean value to a specified type.
        /// </summary>
        /// <param name="value">The boolean value to convert.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The specified value will be returned when <paramref name="value"/> is <c>true</c>. Otherwise, the FalseValue will be returned.</returns>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool trueOrFalse && trueOrFalse ? TrueValue : FalseValue;
        }

        /// <summary>
        /// Converts a value back to a boolean value.
        /// </summary>
        /// <param name="value">The value to convert back to a boolean value.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Returns <c>true</c> when the specified value is equal to the property <see cref="TrueValue"/>. Otherwise, <c>false</c> will be returned.</returns>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T val && EqualityComparer<T>.Default.Equals(val, TrueValue);
        }
    }

    /// <summary>
    /// Converts a boolean value to a System.Windows.Visibility value. To set the value that is returned need to be returned for <c>true</c> and <c>false</c>, use the BooleanConverter<![CDATA[<T>]]> class.
    /// </summary>
    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanToVisibilityConverter"/> class.
        /// </summary>
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed)
        {
        }
    }
}
