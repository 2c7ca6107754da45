/*
 * Stand-in for the TK.CustomMap package, which no registry serves: only the members the map page
 * (CyviTec.Map), TKCustomMapExtended (TalraNix.Map.CustomControls) and the Android clustering library (TalraNix.Map.Android) use. The map control
 * keeps its pins, selected pin, centre, routes and commands as bindable values and draws nothing.
 * SelectPin, LongPress and ChangeUserLocation stand for a user's touch and the device's GPS, so
 * that a console renderer or a test can raise what a platform renderer would.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TK.CustomMap.Overlays;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TK.CustomMap
{
    public class TKCustomMap : Map
    {
        public static readonly BindableProperty CustomPinsProperty = BindableProperty.Create(nameof(CustomPins), typeof(IEnumerable<TKCustomMapPin>), typeof(TKCustomMap));
        public IEnumerable<TKCustomMapPin> CustomPins
        {
            get { return (IEnumerable<TKCustomMapPin>)GetValue(CustomPinsProperty); }
            set { SetValue(CustomPinsProperty, value); }
        }

        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(nameof(SelectedPin), typeof(TKCustomMapPin), typeof(TKCustomMap));
        public TKCustomMapPin SelectedPin
        {
            get { return (TKCustomMapPin)GetValue(SelectedPinProperty); }
            set { SetValue(SelectedPinProperty, value); }
        }

        public static readonly BindableProperty MapCenterProperty = BindableProperty.Create(nameof(MapCenter), typeof(Position), typeof(TKCustomMap), default(Position));
        public Position MapCenter
        {
            get { return (Position)GetValue(MapCenterProperty); }
            set { SetValue(MapCenterProperty, value); }
        }

        public static readonly BindableProperty RoutesProperty = BindableProperty.Create(nameof(Routes), typeof(IEnumerable<TKRoute>), typeof(TKCustomMap));
        public IEnumerable<TKRoute> Routes
        {
            get { return (IEnumerable<TKRoute>)GetValue(RoutesProperty); }
            set { SetValue(RoutesProperty, value); }
        }

        public static readonly BindableProperty IsRegionChangeAnimatedProperty = BindableProperty.Create(nameof(IsRegionChangeAnimated), typeof(bool), typeof(TKCustomMap), false);
        public bool IsRegionChangeAnimated
        {
            get { return (bool)GetValue(IsRegionChangeAnimatedProperty); }
            set { SetValue(IsRegionChangeAnimatedProperty, value); }
        }

        /// <summary>
        /// Run with the pin the user taps.
        /// </summary>
        public static readonly BindableProperty PinSelectedCommandProperty = BindableProperty.Create(nameof(PinSelectedCommand), typeof(ICommand), typeof(TKCustomMap));
        public ICommand PinSelectedCommand
        {
            get { return (ICommand)GetValue(PinSelectedCommandProperty); }
            set { SetValue(PinSelectedCommandProperty, value); }
        }

        /// <summary>
        /// Run with the Position the user presses long.
        /// </summary>
        public static readonly BindableProperty MapLongPressCommandProperty = BindableProperty.Create(nameof(MapLongPressCommand), typeof(ICommand), typeof(TKCustomMap));
        public ICommand MapLongPressCommand
        {
            get { return (ICommand)GetValue(MapLongPressCommandProperty); }
            set { SetValue(MapLongPressCommandProperty, value); }
        }

        public event EventHandler<TKGenericEventArgs<Position>> UserLocationChanged;

        public TKCustomMap(MapSpan region) : base(region)
        {
            MapCenter = region.Center;
        }

        /// <summary>
        /// Shows the region and centres on it; nothing is drawn, so animate changes nothing.
        /// </summary>
        public void MoveToMapRegion(MapSpan region, bool animate = false)
        {
            MoveToRegion(region);
            MapCenter = region.Center;
        }

        /// <summary>
        /// A tap on a pin: it becomes the selected pin and PinSelectedCommand runs with it.
        /// </summary>
        public void SelectPin(TKCustomMapPin pin)
        {
            SelectedPin = pin;
            if (PinSelectedCommand != null && PinSelectedCommand.CanExecute(pin))
            {
                PinSelectedCommand.Execute(pin);
            }
        }

        /// <summary>
        /// A long press on the map: MapLongPressCommand runs with the pressed position.
        /// </summary>
        public void LongPress(Position position)
        {
            if (MapLongPressCommand != null && MapLongPressCommand.CanExecute(position))
            {
                MapLongPressCommand.Execute(position);
            }
        }

        /// <summary>
        /// A new fix from the device's GPS; the map reports it only while it shows the user.
        /// </summary>
        public void ChangeUserLocation(Position position)
        {
            if (IsShowingUser)
            {
                UserLocationChanged?.Invoke(this, new TKGenericEventArgs<Position>(position));
            }
        }
    }

    public class TKCustomMapPin : BindableObject
    {
        public static readonly BindableProperty IDProperty = BindableProperty.Create(nameof(ID), typeof(string), typeof(TKCustomMapPin));
        public string ID
        {
            get { return (string)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TKCustomMapPin));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty SubtitleProperty = BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(TKCustomMapPin));
        public string Subtitle
        {
            get { return (string)GetValue(SubtitleProperty); }
            set { SetValue(SubtitleProperty, value); }
        }

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(TKCustomMapPin), default(Position));
        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(TKCustomMapPin));
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public static readonly BindableProperty ShowCalloutProperty = BindableProperty.Create(nameof(ShowCallout), typeof(bool), typeof(TKCustomMapPin), false);
        public bool ShowCallout
        {
            get { return (bool)GetValue(ShowCalloutProperty); }
            set { SetValue(ShowCalloutProperty, value); }
        }

        /// <summary>
        /// The point of the image that sits on the position, in fractions of its size.
        /// </summary>
        public static readonly BindableProperty AnchorProperty = BindableProperty.Create(nameof(Anchor), typeof(Point), typeof(TKCustomMapPin), default(Point));
        public Point Anchor
        {
            get { return (Point)GetValue(AnchorProperty); }
            set { SetValue(AnchorProperty, value); }
        }
    }

    public class TKGenericEventArgs<T> : EventArgs
    {
        public T Value { get; }

        public TKGenericEventArgs(T value)
        {
            Value = value;
        }
    }
}

namespace TK.CustomMap.Overlays
{
    public enum TKRouteTravelMode
    {
        Driving
    }

    public class TKRoute
    {
        public TKRouteTravelMode TravelMode { get; set; }
        public Position Source { get; set; }
        public Position Destination { get; set; }
        public Color Color { get; set; }
        public int LineWidth { get; set; }
    }
}
