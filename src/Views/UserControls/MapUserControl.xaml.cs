/*
 * Draws GPS tracks and a position marker on the Bing Maps WPF control named browser, fed by a
 * MapUserControlViewModel. On a DataContext change the control detaches from the old view model,
 * removes drawn polylines, draws tracks for AllFiles or for FileData alone, fits the view and puts
 * the marker on FileData's first point. Later PropertyChanged notifications add tracks for new
 * file data, move the marker to the point matching CurrentPosition, or change the zoom.
 * _polylineFilePaths lets the drawing methods add each file's track once. The drawing and
 * view-fitting code treats points with null coordinates or exactly 0,0 as invalid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GartaVia.ViewModels.UserControls;
using GartaVia.Common;
using Microsoft.Maps.MapControl.WPF;

namespace GartaVia.Views.UserControls
{
    /// <summary>
    /// MapUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MapUserControl : UserControl
    {
        /// <summary>
        /// File paths whose tracks are already on the map. It is cleared only in the DataContext
        /// handler, right after all MapPolyline children are removed, so it stays in step with what
        /// is drawn.
        /// </summary>
        private List<string> _polylineFilePaths = new List<string>();

        /// <summary>
        /// constructor
        /// </summary>
        public MapUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContextChanged event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MapWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hidden up front; the map becomes visible again only when ShowLocationRect or
            // SetMarker finds valid points.
            browser.Visibility = Visibility.Hidden;
            MapUserControlViewModel oldVm = e.OldValue as MapUserControlViewModel;
            if (oldVm != null)
            {
                oldVm.PropertyChanged -= Vm_PropertyChanged;
            }
            MapUserControlViewModel vm = this.DataContext as MapUserControlViewModel;
            if (vm == null)
            {
                return;
            }

            // The handler is removed from the previous view model above, so each view model holds
            // it once.
            vm.PropertyChanged += Vm_PropertyChanged;

            Models.DataBase.FileData fileData = vm.FileData;
            // With no FileData the map stays hidden, and earlier polylines and the marker are left
            // in place.
            if (fileData == null)
            {
                return;
            }
            // Only polylines are removed here; the old pushpin is removed by the SetMarker calls
            // below.
            this.RemoveItem(typeof(MapPolyline));

            _polylineFilePaths.Clear();
            // With AllFiles, every non-photo track is drawn and the view is fitted by the array
            // overload of ShowLocationRect; otherwise only FileData's track and points are used.
            if (vm.AllFiles != null)
            {
                this.AddPolyLines(vm.AllFiles);
                ShowLocationRect(vm.AllFiles);
            }
            else
            {
                this.AddPolyLine(fileData);
                ShowLocationRect(fileData.Locations);
            }

            // The marker starts at FileData's first point even when AllFiles is drawn. A null
            // first element leaves the marker untouched, and missing coordinates remove it.
            if (fileData.Locations != null && fileData.Locations.Count > 0)
            {
                Models.DataBase.LocationData location = fileData.Locations.First();

                if (location != null)
                {
                    if (location.Lat != null && location.Lon != null)
                    {
                        this.SetMarker(new Location((double)location.Lat, (double)location.Lon));
                    }
                    else
                    {
                        this.SetMarker(null);
                    }
                }
            }
            else
            {
                this.SetMarker(null);
            }
        }
        #region Private method

        /// <summary>
        /// set Polyline
        /// </summary>
        /// <param name="sender"></param>
        private void UpdatePolyLine(object sender)
        {
            // Adds FileData's track next to the tracks already drawn, without refitting the view.
            // AddPolyLine skips a path drawn before, so repeated notifications for one file draw
            // nothing new.
            MapUserControlViewModel vm = sender as MapUserControlViewModel;
            if (vm == null)
            {
                return;
            }

            Models.DataBase.FileData fileData = vm.FileData;
            if (fileData == null)
            {
                return;
            }

            this.AddPolyLine(fileData);
        }

        /// <summary>
        /// set marker
        /// </summary>
        /// <param name="sender"></param>
        private void UpdatePosition(object sender)
        {
            MapUserControlViewModel vm = sender as MapUserControlViewModel;
            if (vm == null)
            {
                return;
            }

            Models.DataBase.FileData fileData = vm.FileData;
            if (fileData == null)
            {
                this.SetMarker(null);
                return;
            }

            List<Models.DataBase.LocationData> locations = fileData.Locations;
            // No points removes the marker, as does a lone point at exactly 0,0 below. With more
            // points, 0,0 is not filtered here, and SetMarker drops it.
            if (locations == null || locations.Count < 1)
            {
                this.SetMarker(null);
                return;
            }

            if (locations.Count == 1)
            {
                Models.DataBase.LocationData location = locations.ElementAt(0);
                if (location.Lat == 0 && location.Lon == 0)
                {
                    this.SetMarker(null);
                    return;
                }
            }

            Models.DataBase.LocationData lastLocation = locations[0];
            // The target time is the first point's TimeStamp plus CurrentPosition/1000 seconds,
            // and TimeStamp must have a value or .Value throws. Example: CurrentPosition 2500
            // gives first time + 2.5 s, or + 2 s if CurrentPosition is an integer type, because
            // the division then truncates.
            DateTime target = lastLocation.TimeStamp.Value.AddSeconds(vm.CurrentPosition / 1000);

            // Picks the last point whose TimeStamp is at or before the target and stops at the
            // first later one, which relies on the points being in time order. Example: points at
            // +0, +1, +2 and +3 s with target +2.5 s select the +2 s point.
            foreach (Models.DataBase.LocationData location in locations)
            {
                int compare = target.CompareTo(location.TimeStamp.Value);
                if (compare >= 0)
                {
                    lastLocation = location;
                }
                else if (compare < 0)
                {
                    break;
                }
            }

            // A selected point without coordinates removes the marker rather than keeping the
            // previous one.
            if (lastLocation.Lat == null || lastLocation.Lon == null)
            {
                this.SetMarker(null);
                return;
            }
            else
            {
                this.SetMarker(new Location((double)lastLocation.Lat, (double)lastLocation.Lon));
            }
        }

        /// <summary>
        /// PropertyChanged event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched exactly, in lower camel case; any other notification,
            // including one spelled in a different case, is ignored.
            switch (e.PropertyName)
            {
                // New file data only adds a track; neither the marker nor the view moves.
                case "fileData":
                    this.UpdatePolyLine(sender);
                    break;

                case "currentPosition":
                    this.UpdatePosition(sender);
                    break;

                case "zoomIncrement":
                    this.IncrementZoom();
                    break;

                case "zoomDecrement":
                    this.DecrementZoom();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// set polyline
        /// </summary>
        /// <param name="locations"></param>
        private void SetPolyLine(List<Models.DataBase.LocationData> locations)
        {
            if (locations == null || locations.Count < 1)
            {
                return;
            }

            int errorCnt = 0;
            LocationCollection collection = new LocationCollection();
            foreach (Models.DataBase.LocationData location in locations)
            {
                if (location.Lat != null && location.Lon != null
                    && (location.Lat != 0 || location.Lon != 0))
                {
                    collection.Add(new Location((double)location.Lat, (double)location.Lon));
                }
                else
                {
                    errorCnt++;
                    if(collection.Count > 1)
                    {
                        this.SetPolylineInternal(collection);
                        collection = new LocationCollection();
                    }
                }
            }

            if (errorCnt == locations.Count)
            {
                this.browser.Visibility = Visibility.Hidden;
                return;
            }

            

            this.SetPolylineInternal(collection);
        }

        private void SetPolylineInternal(LocationCollection list)
        {
            MapPolyline polyline = new MapPolyline()
            {
                Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue),
                Opacity = 0.7,
                StrokeThickness = 5,
                StrokeLineJoin = System.Windows.Media.PenLineJoin.Round,
                Locations = list
            };

            this.browser.Children.Add(polyline);

            LocationRect locationRect = new LocationRect(list);
            this.browser.SetView(locationRect);

            // 外側の余白を残すため少し縮小する
            this.browser.ZoomLevel -= 1;

            this.browser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Splits the points into runs of valid points and draws each run of two or more as its own
        /// blue polyline; an invalid point ends the current run and is itself dropped. Example: A,
        /// B, bad, C, bad, D, E gives lines A–B and D–E, and C alone is dropped. View and
        /// visibility are left unchanged.
        /// </summary>
        private void SetPolyLineSegments(List<Models.DataBase.LocationData> locations)
        {
            if (locations == null || locations.Count < 1)
            {
                return;
            }

            List<LocationCollection> polylines = new List<LocationCollection>();
            LocationCollection collection = new LocationCollection();
            foreach (Models.DataBase.LocationData location in locations)
            {
                if (location.Lat != null && location.Lon != null
                    && (location.Lat != 0 || location.Lon != 0))
                {
                    collection.Add(new Location((double)location.Lat, (double)location.Lon));
                }
                else
                {
                    if(collection.Count() > 1)
                    {
                        polylines.Add(collection);
                    }
                    collection = new LocationCollection();
                }
            }

            // Flushes the last run, which no invalid point closed.
            if(collection.Count() > 1)
            {
                polylines.Add(collection);
            }

            foreach (LocationCollection segment in polylines)
            {
                MapPolyline polyline = new MapPolyline()
                {
                    Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue),
                    Opacity = 0.7,
                    StrokeThickness = 5,
                    StrokeLineJoin = System.Windows.Media.PenLineJoin.Round,
                    Locations = segment
                };

                this.browser.Children.Add(polyline);
            }
        }

        /// <summary>
        /// set marker
        /// </summary>
        /// <param name="location"></param>
        private void SetMarker(Location location)
        {
            // Replaces the previous marker; a null or exactly 0,0 location then just clears it,
            // without changing visibility.
            this.RemoveItem(typeof(Pushpin));

            if (location == null || (location.Latitude == 0 && location.Longitude == 0))
            {
                return;
            }

            Pushpin pushpin = new Pushpin();
            // The style comes from this control's resources; if the key is missing, the as cast
            // gives null and the pushpin keeps its default look.
            pushpin.Style = this.Resources["PushpinStyle"] as Style;
            MapLayer.SetPosition(pushpin, location);

            this.browser.Children.Add(pushpin);

            // Showing the map here lets a marker appear even when no track or view fit made the
            // map visible.
            browser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// set polyline
        /// </summary>
        /// <param name="fileData"></param>
        private void AddPolyLine(Models.DataBase.FileData fileData)
        {
            // The path is recorded even when Locations is null or yields no segment, so that file
            // is not tried again until the DataContext changes.
            if (!_polylineFilePaths.Contains(fileData.FilePath))
            {
                this.SetPolyLineSegments(fileData.Locations);
                _polylineFilePaths.Add(fileData.FilePath);
            }
        }

        private void AddPolyLines(Models.DataBase.FileData[] fileDatas)
        {
            List<Models.DataBase.LocationData> tempLocations = new List<Models.DataBase.LocationData>();
            foreach (Models.DataBase.FileData fileData in fileDatas)
            {
                // Photos are skipped and not recorded as drawn. All remaining tracks are
                // joined into one list, so the end of one file and the start of the next are
                // linked unless a bad point lies between them.
                if (fileData.FileType != (int)FileType.PICTURE
                    && !_polylineFilePaths.Contains(fileData.FilePath))
                {
                    if (fileData.Locations != null)
                    {
                        tempLocations.AddRange(fileData.Locations);
                    }
                    _polylineFilePaths.Add(fileData.FilePath);
                }
            }
            // All collected points go through one SetPolyLineSegments call; a file with null
            // Locations adds no points but is still recorded as drawn.
            this.SetPolyLineSegments(tempLocations);
        }

        private void ShowLocationRect(Models.DataBase.FileData[] fileDatas)
        {
            // An empty array returns without touching visibility, so the map stays hidden from the
            // DataContext handler.
            if (fileDatas.Count() == 0)
            {
                return;
            }

            int movieCount = 0;
            List<Models.DataBase.LocationData> tempLocations = new List<Models.DataBase.LocationData>();
            foreach (Models.DataBase.FileData fileData in fileDatas)
            {
                if (fileData.Locations != null && fileData.Locations.Count() > 0)
                {
                    tempLocations.AddRange(fileData.Locations);
                }

                if (fileData.FileType == (int)FileType.MOVIE)
                {
                    movieCount++;
                }
            }

            // When any file is a movie, the view fits the points of every file, photos included;
            // otherwise it fits only the first file's points. Example: two photos fit just the
            // first photo's location.
            if (movieCount > 0)
            {
                this.ShowLocationRect(tempLocations);
            }
            else
            {
                this.ShowLocationRect(fileDatas.First().Locations);
            }
        }

        private void ShowLocationRect(List<Models.DataBase.LocationData> locations)
        {
            // Uses the same validity rule as the polyline code: both coordinates present and not
            // both exactly zero.
            LocationCollection collection = new LocationCollection();
            if (locations != null && locations.Count > 0)
            {
                foreach (Models.DataBase.LocationData location in locations)
                {
                    if (location.Lat != null && location.Lon != null
                    && (location.Lat != 0 || location.Lon != 0))
                    {
                        collection.Add(new Location((double)location.Lat, (double)location.Lon));
                    }
                }
            }

            if (collection.Count() > 0)
            {
                LocationRect locationRect = new LocationRect(collection);
                this.browser.SetView(locationRect);

                // 外側の余白を残すため少し縮小する
                this.browser.ZoomLevel -= 1;

                this.browser.Visibility = Visibility.Visible;
            }
            else
            {
                // With no valid point the map is hidden, even if polylines or a marker are already
                // among its children.
                this.browser.Visibility = Visibility.Hidden;
            }
        }

        private void RemoveItem(Type type)
        {
            // Matches the exact runtime type, so subclasses of the given type stay. Matches are
            // collected first so that Children is not changed while it is being enumerated.
            List<UIElement> removeList = new List<UIElement>();
            foreach (UIElement element in this.browser.Children)
            {
                if (element.GetType() == type)
                {
                    removeList.Add(element);
                }
            }

            if (removeList.Count != 0)
            {
                foreach (UIElement element in removeList)
                {
                    this.browser.Children.Remove(element);
                }
            }
        }

        private void IncrementZoom()
        {
            // Zoom changes only while the mouse cursor is over the map, and is clamped to at most
            // 21; for example, 20.5 becomes 21.
            if (this.cursorInside())
            {
                browser.ZoomLevel = Math.Min(browser.ZoomLevel + 1, 21);
            }
        }

        private void DecrementZoom()
        {
            if (this.cursorInside())
            {
                // Clamped to at least 1 under the same cursor check; for example, 1.5 becomes 1.
                browser.ZoomLevel = Math.Max(browser.ZoomLevel - 1, 1);
            }
        }

        private bool cursorInside()
        {
            // The WinForms cursor position is in screen pixels. PointFromScreen converts it to map
            // coordinates, which are then checked against RenderSize with inclusive edges.
            var p = System.Windows.Forms.Cursor.Position;
            var ptScreen = new System.Windows.Point(p.X, p.Y);
            var ptMap = browser.PointFromScreen(ptScreen);
            var size = browser.RenderSize;
            return ptMap.X >= 0 && ptMap.X <= size.Width
                && ptMap.Y >= 0 && ptMap.Y <= size.Height;
        }

        #endregion  // Private method
    }
}
