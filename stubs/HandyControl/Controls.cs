// Stand-in for the HandyControl WPF library (not served by any registry here): only the
// TextBox, the attached InfoElement.Placeholder and the MessageBox type that ralrinia uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    /// <summary>
    /// 附加属性：输入框为空时显示的提示文字
    /// </summary>
    public static class InfoElement
    {
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached(
            "Placeholder", typeof(string), typeof(InfoElement), new PropertyMetadata(""));

        public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);

        public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);
    }

    /// <summary>
    /// 文本框：为空时以灰字显示 InfoElement.Placeholder
    /// </summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            string placeholder = InfoElement.GetPlaceholder(this);
            if (Text.Length == 0 && !string.IsNullOrEmpty(placeholder))
            {
                var formatted = new FormattedText(placeholder, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                drawingContext.DrawText(formatted, new Point(Padding.Left + BorderThickness.Left + 4, Padding.Top + BorderThickness.Top + 2));
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            InvalidateVisual();
        }
    }

    /// <summary>
    /// The library's message box type; ralrinia only names it in a using alias.
    /// </summary>
    public static class MessageBox
    {
    }
}
