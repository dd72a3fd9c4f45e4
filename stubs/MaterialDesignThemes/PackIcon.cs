// Stand-in for the MaterialDesignThemes WPF library (not served by any registry here): only
// PackIcon with the kinds that ralrinia uses, drawn as plain shapes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Only the two kinds used here exist, where the library's PackIconKind has many more.
    /// </summary>
    public enum PackIconKind
    {
        PlayCircle,
        StopCircle
    }

    /// <summary>
    /// 图标：实心圆上画出播放三角或停止方块
    /// </summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            "Kind", typeof(PackIconKind), typeof(PackIcon), new FrameworkPropertyMetadata(PackIconKind.PlayCircle, FrameworkPropertyMetadataOptions.AffectsRender));

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        public PackIcon()
        {
            // A fixed blue foreground, where the library's PackIcon takes its foreground from its
            // style and parent.
            Foreground = Brushes.DodgerBlue;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double size = System.Math.Min(ActualWidth, ActualHeight);
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            drawingContext.DrawEllipse(Foreground, null, center, size / 2, size / 2);
            double s = size / 4;
            if (Kind == PackIconKind.PlayCircle)
            {
                var triangle = new StreamGeometry();
                using (StreamGeometryContext context = triangle.Open())
                {
                    context.BeginFigure(new Point(center.X - s * 0.7, center.Y - s), true, true);
                    context.LineTo(new Point(center.X + s, center.Y), true, false);
                    context.LineTo(new Point(center.X - s * 0.7, center.Y + s), true, false);
                }
                drawingContext.DrawGeometry(Brushes.White, null, triangle);
            }
            else
            {
                drawingContext.DrawRectangle(Brushes.White, null, new Rect(center.X - s * 0.8, center.Y - s * 0.8, s * 1.6, s * 1.6));
            }
        }
    }
}
