// Stand-in for the HandyControl package (not served here). Only the members PCRECORD uses:
// hc:TextBox and hc:ScrollViewer in MainWindow.xaml, and what WindowMessageBoxNotifyWithTheme builds
// its notices with. Themes/Theme.xaml holds the icon geometries the notices read.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using HandyControl.Data;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Data
{
    public enum TransitionMode { Right2LeftWithFade }
}

namespace HandyControl.Tools
{
    public static class ResourceHelper
    {
        // 按键查找应用程序资源, 找不到或类型不符时为 default
        public static T GetResource<T>(string key) => Application.Current.TryFindResource(key) is T r ? r : default;
    }
}

namespace HandyControl.Controls
{
    /// <summary>
    /// In this stub it is a plain WPF TextBox; HandyControl's TextBox adds input verification and
    /// error display, which do not exist here.
    /// </summary>
    public class TextBox : System.Windows.Controls.TextBox { }

    /// <summary>
    /// A plain WPF ScrollViewer here; HandyControl's version adds options such as inertial
    /// scrolling.
    /// </summary>
    public class ScrollViewer : System.Windows.Controls.ScrollViewer { }

    /// <summary>
    /// 图标: on a ContentControl without content of its own the geometry becomes its content, a Path
    /// filled with the control's Foreground and sized by Width/Height (NaN: fills the control).
    /// </summary>
    public static class IconElement
    {
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.RegisterAttached(
            "Geometry", typeof(Geometry), typeof(IconElement), new PropertyMetadata(null, Update));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached(
            "Width", typeof(double), typeof(IconElement), new PropertyMetadata(double.NaN, Update));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.RegisterAttached(
            "Height", typeof(double), typeof(IconElement), new PropertyMetadata(double.NaN, Update));

        public static void SetGeometry(DependencyObject element, Geometry value) => element.SetValue(GeometryProperty, value);
        public static Geometry GetGeometry(DependencyObject element) => (Geometry)element.GetValue(GeometryProperty);
        public static void SetWidth(DependencyObject element, double value) => element.SetValue(WidthProperty, value);
        public static double GetWidth(DependencyObject element) => (double)element.GetValue(WidthProperty);
        public static void SetHeight(DependencyObject element, double value) => element.SetValue(HeightProperty, value);
        public static double GetHeight(DependencyObject element) => (double)element.GetValue(HeightProperty);

        private static void Update(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ContentControl c) return;
            // HandyControl's control templates read this property; this stub instead puts a Path
            // into the control's Content, and only when Content is empty or already a Path.
            if (c.Content is not Path p)
            {
                if (c.Content != null) return;
                p = new Path { Stretch = Stretch.Uniform };
                p.SetBinding(Shape.FillProperty, new Binding(nameof(Control.Foreground)) { Source = c });
                c.Content = p;
            }
            p.Data = GetGeometry(c);
            p.Width = GetWidth(c);
            p.Height = GetHeight(c);
        }
    }

    /// <summary>
    /// 圆角: given to the Border at the root of the control's template once the control is loaded.
    /// </summary>
    public static class BorderElement
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached(
            "CornerRadius", typeof(CornerRadius), typeof(BorderElement), new PropertyMetadata(default(CornerRadius), (d, e) =>
            {
                if (d is not Control c) return;
                Apply(c);
                c.Loaded += (s, a) => Apply(c);
            }));

        public static void SetCornerRadius(DependencyObject element, CornerRadius value) => element.SetValue(CornerRadiusProperty, value);
        public static CornerRadius GetCornerRadius(DependencyObject element) => (CornerRadius)element.GetValue(CornerRadiusProperty);

        private static void Apply(Control c)
        {
            // HandyControl's styles bind CornerRadius inside their templates; this stub only sets
            // it on a Border that is the control's first visual child.
            if (VisualTreeHelper.GetChildrenCount(c) > 0 && VisualTreeHelper.GetChild(c, 0) is Border b)
                b.CornerRadius = GetCornerRadius(c);
        }
    }

    /// <summary>
    /// 环形进度条: an arc clockwise from the top, Value of Minimum..Maximum (0..100) of a full circle,
    /// drawn in Foreground ArcThickness wide, with the percentage in the middle when ShowText.
    /// </summary>
    public class CircleProgressBar : RangeBase
    {
        public static readonly DependencyProperty ShowTextProperty = DependencyProperty.Register(
            nameof(ShowText), typeof(bool), typeof(CircleProgressBar), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            nameof(ArcThickness), typeof(double), typeof(CircleProgressBar), new FrameworkPropertyMetadata(4d, FrameworkPropertyMetadataOptions.AffectsRender));

        static CircleProgressBar() => MaximumProperty.OverrideMetadata(typeof(CircleProgressBar), new FrameworkPropertyMetadata(100d));

        public bool ShowText { get => (bool)GetValue(ShowTextProperty); set => SetValue(ShowTextProperty, value); }
        public double ArcThickness { get => (double)GetValue(ArcThicknessProperty); set => SetValue(ArcThicknessProperty, value); }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            double r = (Math.Min(ActualWidth, ActualHeight) - ArcThickness) / 2;
            double f = Maximum > Minimum ? (Value - Minimum) / (Maximum - Minimum) : 0;
            var c = new Point(ActualWidth / 2, ActualHeight / 2);
            var pen = new Pen(Foreground, ArcThickness);
            if (r > 0 && f >= 1)
                dc.DrawEllipse(null, pen, c, r, r);
            else if (r > 0 && f > 0)
            {
                double a = f * 2 * Math.PI;
                var g = new StreamGeometry();
                using (var ctx = g.Open())
                {
                    ctx.BeginFigure(new Point(c.X, c.Y - r), false, false);
                    ctx.ArcTo(new Point(c.X + r * Math.Sin(a), c.Y - r * Math.Cos(a)), new Size(r, r), 0, f > 0.5, SweepDirection.Clockwise, true, false);
                }
                dc.DrawGeometry(null, pen, g);
            }
            if (ShowText)
            {
                var t = new FormattedText((int)(f * 100) + "%", CultureInfo.CurrentCulture, FlowDirection,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                dc.DrawText(t, new Point(c.X - t.Width / 2, c.Y - t.Height / 2));
            }
        }
    }

    /// <summary>
    /// 内容过渡: each time it is loaded the content slides in from the right while fading in.
    /// </summary>
    public class TransitioningContentControl : ContentControl
    {
        /// <summary>
        /// Stored but never read: every value plays the same slide-and-fade, whereas HandyControl
        /// chooses the animation by mode.
        /// </summary>
        public TransitionMode TransitionMode { get; set; }

        public TransitioningContentControl() => Loaded += (s, e) =>
        {
            var d = TimeSpan.FromMilliseconds(300);
            var t = new TranslateTransform();
            RenderTransform = t;
            t.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(50, 0, d) { EasingFunction = new CubicEase() });
            BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, d));
        };
    }
}
