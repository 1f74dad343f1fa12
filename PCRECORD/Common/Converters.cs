/*
 * XAML converters: one shows an element only when the bound value's text equals the parameter, and
 * the other maps a TimeSpan to seconds and back for a slider.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PCRECORD.Common
{
    /// <summary>
    /// 值等于ConverterParameter时可见，否则折叠（CurrentViewMode切换拨号/通话/来电视图）
    /// </summary>
    public class EqualsToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Equals(value?.ToString(), parameter) ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>
    /// TimeSpan与秒数互转（录音进度条）
    /// </summary>
    public class TimeSpanToSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TimeSpan t ? t.TotalSeconds : 0d;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => TimeSpan.FromSeconds((double)value);
    }
}
