// Stand-in for the PieControls library (not served here): PieControl draws the
// PieSegments of its Data as the slices of a pie, each sized by its share of the total.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PieControls
{
    public class PieSegment
    {
        public Color Color { get; set; }
        public double Value { get; set; }
    }

    public class PieControl : UserControl
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            nameof(Data), typeof(ObservableCollection<PieSegment>), typeof(PieControl),
            new PropertyMetadata(null, OnDataChanged));

        private readonly Canvas canvas = new Canvas();

        public PieControl()
        {
            Content = canvas;
            SizeChanged += (s, e) => Draw();
        }

        public ObservableCollection<PieSegment> Data
        {
            get => (ObservableCollection<PieSegment>)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pie = (PieControl)d;
            if (e.OldValue is INotifyCollectionChanged old) old.CollectionChanged -= pie.DataCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged now) now.CollectionChanged += pie.DataCollectionChanged;
            pie.Draw();
        }

        private void DataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Draw();

        private void Draw()
        {
            canvas.Children.Clear();
            double size = Math.Min(ActualWidth, ActualHeight);
            double total = Data?.Sum(s => Math.Max(0, s.Value)) ?? 0;
            if (size <= 0 || total <= 0) return;
            double radius = size / 2, angle = 0;
            var centre = new Point(radius, radius);
            foreach (var segment in Data.Where(s => s.Value > 0))
            {
                double sweep = 360 * segment.Value / total;
                Shape slice;
                if (sweep >= 359.999)
                    slice = new Ellipse { Width = size, Height = size };
                else
                {
                    var figure = new PathFigure { StartPoint = centre, IsClosed = true };
                    figure.Segments.Add(new LineSegment(PointAt(centre, radius, angle), true));
                    figure.Segments.Add(new ArcSegment(PointAt(centre, radius, angle + sweep), new Size(radius, radius), 0,
                        sweep > 180, SweepDirection.Clockwise, true));
                    slice = new Path { Data = new PathGeometry(new[] { figure }) };
                }
                slice.Fill = new SolidColorBrush(segment.Color);
                canvas.Children.Add(slice);
                angle += sweep;
            }
        }

        private static Point PointAt(Point centre, double radius, double degrees)
        {
            double rad = (degrees - 90) * Math.PI / 180;
            return new Point(centre.X + radius * Math.Cos(rad), centre.Y + radius * Math.Sin(rad));
        }
    }
}
