using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Renroza.Views;

/// <summary>
/// A converter made of two functions, one each way (for two-way bindings).
/// </summary>
public class TwoWayValueConverter<TIn, TOut> : IValueConverter
{
    private readonly Func<TIn, TOut> _convert;
    private readonly Func<TOut, TIn> _convertBack;

    public TwoWayValueConverter(Func<TIn, TOut> convert, Func<TOut, TIn> convertBack)
    {
        _convert = convert;
        _convertBack = convertBack;
    }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is TIn input ? _convert(input) : BindingOperations.DoNothing;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is TOut output ? _convertBack(output) : BindingOperations.DoNothing;
}

/// <summary>
/// A multi-binding converter made of one function of the bound values, in binding order.
/// </summary>
public class MultiValueConverter<TOut> : IMultiValueConverter
{
    private readonly Func<IList<object?>, TOut> _convert;

    public MultiValueConverter(Func<IList<object?>, TOut> convert)
    {
        _convert = convert;
    }

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        => _convert(values);
}
