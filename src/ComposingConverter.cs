/*
 * Chains value converters so one binding can apply several in turn. Convert runs them first to
 * last, each receiving the previous result. ConvertBack runs them last to first, so a two-way
 * binding undoes them in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace AftermathClient
{
    /// <summary>
    /// This class implements a multiple value converter that will sequentially apply
    /// all child converters.
    /// </summary>
    public class ComposingConverter : IValueConverter
    {
        private List<IValueConverter> converters = new List<IValueConverter>();

        public System.Collections.ObjectModel.Collection<IValueConverter> Converters
        {
            // Each get wraps the same private list rather than copying it, so items added to the
            // returned collection, for example from XAML, end up in converters.
            get { return new System.Collections.ObjectModel.Collection<IValueConverter>(converters); }
        }

        public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
        {
            // With no converters, the value passes through unchanged.
            for (int i = 0; i < converters.Count; i++)
            {
                value = converters[i].Convert(value, targetType, parameter, culture);
            }

            return value;
        }

        public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
        {
            for (var i = converters.Count - 1; i >= 0; i--)
            {
                value = converters[i].ConvertBack(value, targetType, parameter, culture);
            }

            return value;
        }
    }
}
