// Plain stand-in for Microsoft.Maps.MapControl.WPF, a map renderer with an online tile service
// that no package registry serves. It keeps what MapUserControl gives it (children, zoom level,
// positions); it draws nothing of a map and moves no view.
using System.Collections.Generic;
using System.Collections.ObjectModel;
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

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class LocationCollection : ObservableCollection<Location>
    {
    }

    /// <summary>
    /// The rectangle that holds the given locations, which the map would show.
    /// </summary>
    public class LocationRect
    {
        public LocationRect(IEnumerable<Location> locations)
        {
        }
    }

    public class Map : Canvas
    {
        public double ZoomLevel { get; set; } = 1;

        public void SetView(LocationRect rect)
        {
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
    }
}
