/*
 * A WPF adorner that hosts a single child and sizes it to cover the adorned element, so a panel
 * can be laid over that element in the adorner layer.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ralrinia.Utils
{
    /// <summary>
    /// 把子元素铺满被装饰元素的浮层
    /// </summary>
    public class OverlayAdorner : Adorner
    {
        private readonly UIElement child;

        public OverlayAdorner(UIElement adorned, UIElement child) : base(adorned)
        {
            this.child = child;
            // Registering the child as a visual child is what lets it render and receive input;
            // VisualChildrenCount and GetVisualChild must stay in agreement with it.
            AddVisualChild(child);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => child;

        protected override Size MeasureOverride(Size constraint)
        {
            // The incoming constraint is ignored: the adorned element's current render size is
            // both the space given to the child and this adorner's desired size.
            child.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
