/*
 * Extension methods render integer camera readings as text: shutter, iris and gain as at least two
 * hex digits with 0x, iris zero as Close, and colour temperature in kelvin.
 */
namespace VisualRadioPlugin.Drivers.Visca
{
    public static class ViscaExposureValues
    {
        public static string ToShutterString(this int value)
        {
            return $"0x{value:X2}";
        }

        public static string ToIrisString(this int value)
        {
            if (value == 0)
            {
                return "Close";
            }
            return $"0x{value:X2}";
        }

        public static string ToGainString(this int value)
        {
            return $"0x{value:X2}";
        }

        public static string PtzOpticsColorTempValueToString(this int value)
        {
            // Each step is 100 K above 2500 K, so 32 yields 5700K.
            return $"{2500 + (value * 100)}K";
        }

    }
}
