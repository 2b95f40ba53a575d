/*
 * Converts between a designer ModelItem that holds an InArgument<string> and plain text, for use
 * in a WPF binding.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Globalization;
using System.Windows.Data;

namespace CYVIVEX.Interface.Module.OLEDB.Designers
{
    public class StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ModelItem mi = value as ModelItem;
            if (mi != null)
            {
                InArgument<string> inArg = mi.GetCurrentValue() as InArgument<string>;
                if (inArg != null)
                {
                    // Only literal expressions yield their text; any other expression, argument
                    // type or value gives an empty string.
                    if (inArg.Expression is Literal<string>)
                    {
                        return (inArg.Expression as Literal<string>).Value;
                    }
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Text is wrapped in a new literal argument; a null value returns null rather than
                // an argument.
                return new InArgument<string>(new Literal<string>(value as string));
            }
            return null;
        }
    }
}
