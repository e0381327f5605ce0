// Stand-in for the device behind Xamarin.Essentials: the served package throws
// NotImplementedInReferenceAssemblyException off a phone. Only the members the app calls.
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>Width in pixels.</summary>
        public double Width { get; }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }

        /// <summary>Pixels per device-independent unit.</summary>
        public double Density { get; }
    }

    /// <summary>
    /// The main display: a phone of 1080 x 1920 pixels at density 3 (360 x 640 units), unless the
    /// setting ZALVOTEC_DISPLAY gives "WIDTHxHEIGHT@DENSITY" in pixels.
    /// </summary>
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = Read(Environment.GetEnvironmentVariable("ZALVOTEC_DISPLAY"));

        private static DisplayInfo Read(string setting)
        {
            var parts = setting?.Split('x', '@');
            if (parts?.Length != 3)
                return new DisplayInfo(1080, 1920, 3);
            double Part(int i) => double.Parse(parts[i], CultureInfo.InvariantCulture);
            return new DisplayInfo(Part(0), Part(1), Part(2));
        }
    }
}
