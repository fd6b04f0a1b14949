// Stand-in for Xamarin.Forms.Maps (not served): Map, a View holding its pins; Pin (label at a
// position); Position (latitude clamped to [-90, 90], longitude wrapped into [-180, 180]); MapSpan (a
// centre and the degrees of latitude and longitude it spans). MoveToRegion only checks its argument:
// nothing here draws or keeps the region.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty HasScrollEnabledProperty = BindableProperty.Create(
            nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);

        public ObservableCollection<Pin> Pins { get; } = new();

        public bool HasScrollEnabled
        {
            get => (bool)GetValue(HasScrollEnabledProperty);
            set => SetValue(HasScrollEnabledProperty, value);
        }

        /// <summary>
        /// Only the null check matches Xamarin.Forms.Maps: unlike the real Map, this stub does not
        /// move, keep or report the region.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            if (mapSpan == null)
                throw new ArgumentNullException(nameof(mapSpan));
        }
    }

    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof(Label), typeof(string), typeof(Pin));

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }

    public readonly struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            // This stub wraps longitude, while Xamarin.Forms.Maps clamps it to [-180, 180]: 190
            // gives ((370 % 360) + 360) % 360 - 180 = -170 here, but 180 there.
            Longitude = longitude is >= -180 and <= 180 ? longitude : ((longitude + 180) % 360 + 360) % 360 - 180;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Equals(Position other) => Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);

        public override bool Equals(object obj) => obj is Position other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }
}
