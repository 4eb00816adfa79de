/*
 * Lets a converter be written inline in XAML as a markup extension that supplies itself.
 */
using System;
using System.Windows.Markup;

namespace ZenviNix.UI.WPF.Converters
{
    public abstract class BaseConverter : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
