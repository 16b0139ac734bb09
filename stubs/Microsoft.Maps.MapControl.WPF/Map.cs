// Plain stand-in for Microsoft.Maps.MapControl.WPF, a map renderer with an online tile service
// that no package registry serves. It keeps what MapUserControl gives it (children, view, zoom
// level, positions) and draws nothing of a map.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationCollection : ObservableCollection<Location>
    {
    }

    /// <summary>
    /// The smallest rectangle that holds the given locations.
    /// </summary>
    public class LocationRect
    {
        public LocationRect(IEnumerable<Location> locations)
        {
            var list = locations.ToList();
            North = list.Max(l => l.Latitude);
            South = list.Min(l => l.Latitude);
            East = list.Max(l => l.Longitude);
            West = list.Min(l => l.Longitude);
        }

        public double North { get; }
        public double South { get; }
        public double East { get; }
        public double West { get; }
    }

    public class Map : Canvas
    {
        public double ZoomLevel { get; set; } = 1;

        public LocationRect View { get; private set; }

        public void SetView(LocationRect rect)
        {
            View = rect;
        }
    }

    public class MapPolyline : FrameworkElement
    {
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public PenLineJoin StrokeLineJoin { get; set; }
        public LocationCollection Locations { get; set; }
    }

    public class Pushpin : ContentControl
    {
    }

    public static class MapLayer
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached(
            "Position", typeof(Location), typeof(MapLayer), new PropertyMetadata(null));

        public static void SetPosition(DependencyObject element, Location position)
        {
            element.SetValue(PositionProperty, position);
        }

        public static Location GetPosition(DependencyObject element)
        {
            return (Location)element.GetValue(PositionProperty);
        }
    }
}
