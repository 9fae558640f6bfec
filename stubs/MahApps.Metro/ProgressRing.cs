// Stand-in for MahApps.Metro's ProgressRing (the library is not served here):
// a plain busy indicator that shows a spinning arc while IsActive is true.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class ProgressRing : ContentControl
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(ProgressRing),
            new FrameworkPropertyMetadata(true, (d, e) => ((ProgressRing)d).UpdateState()));

        private readonly RotateTransform rotation = new RotateTransform();

        public ProgressRing()
        {
            Width = double.IsNaN(Width) ? 40 : Width;
            Height = double.IsNaN(Height) ? 40 : Height;
            IsHitTestVisible = false;
            // The arc is always SteelBlue and ignores Foreground, which MahApps's ring uses to
            // colour its dots.
            Content = new Ellipse
            {
                Stroke = Brushes.SteelBlue,
                StrokeThickness = 4,
                StrokeDashArray = new DoubleCollection { 6, 3 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = rotation
            };
            UpdateState();
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        private void UpdateState()
        {
            Visibility = IsActive ? Visibility.Visible : Visibility.Collapsed;
            if (IsActive)
                rotation.BeginAnimation(RotateTransform.AngleProperty,
                    new DoubleAnimation(0, 360, new Duration(System.TimeSpan.FromSeconds(1.2))) { RepeatBehavior = RepeatBehavior.Forever });
            else
                rotation.BeginAnimation(RotateTransform.AngleProperty, null);
        }
    }
}
