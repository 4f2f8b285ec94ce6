/*
 * Converts between readable quantity strings such as "10 mm" or "± 5 ms" and integer counts in one
 * fixed base unit per quantity: µm for distance, Hz for frequency, µs for time, nV for voltage, nA
 * for current, pM for dose and whole degrees for temperature. Each parsing method splits on single
 * spaces, requires exactly a number and a unit, and scales by that unit's factor. Time, voltage,
 * current and temperature also accept a "± " marker that doubles the result. Formatting methods
 * either pick the largest unit that divides the value exactly or, in the overloads that take a
 * unit, truncate to the unit asked for. The constants carry the same scale factors for callers
 * that do the arithmetic themselves.
 */
namespace Branelor.InstrumentBase
{
	using System;
	using System.Linq;

    /// <summary>
    /// Conversion
    /// </summary>
    public static class Convert
    {
        // time conversion
        public const long s2µs = 1000 * 1000;
        /// <summary>
        /// Long factors convert to a finer unit by multiplying, and double factors convert to a
        /// coarser unit by multiplying; for example, 2500 µs × µs2ms = 2.5 ms.
        /// </summary>
        public const long s2ms = 1000;
        public const long ms2µs = 1000;
        public const double µs2s = 0.000001;
        public const double µs2ms = 0.001;
        /// <summary>
        /// A .NET tick is 100 ns, so each microsecond is 10 ticks.
        /// </summary>
        public const long µs2DotNetTick = 10;
        // electrical conversion
        public const double µV2mV = 0.001;
        public const double nV2V = 0.000000001;
        public const double nV2mV = 0.000001;
        public const double nV2µV = 0.001;
        public const long V2nV = 1000 * 1000 * 1000;
        public const long mV2nV = 1000 * 1000;
        public const long mV2µV = 1000;
        public const long µV2nV = 1000;
        public const double µA2mA = 0.001;
        public const double nA2A = 0.000000001;
        public const double nA2mA = 0.000001;
        public const double nA2µA = 0.001;
        public const long A2nA = 1000 * 1000 * 1000;
        public const long mA2nA = 1000 * 1000;
        public const long mA2µA = 1000;
        public const long µA2nA = 1000;

        /// <summary>
        /// Distance string to µm
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int32 Distance(String value)
        {
            // "10 mm", "100 cm", "1000 µm"
            String[] values = value.Split(' ');
            // The split is on single spaces, so "10mm", "10  mm" and "10 mm extra" all fail here.
            // Int32.Parse below throws its own exception for a non-numeric first token.
            if (values.Length != 2)
            {
                throw (new ArgumentException("Convert.Distance: incorrect parameter"));
            }
            Int32 v;
            v = Int32.Parse(values[0]);
            // The base unit is µm, so this branch leaves the number unchanged; for example, "10
            // mm" gives 10 × 1000 = 10000, and "2 cm" gives 20000.
            if (values[1] == "µm")
            {
            }
            else if (values[1] == "mm")
            {
                v *= 1000;
            }
            else if (values[1] == "cm")
            {
                v *= 10000;
            }
            else if (values[1] == "m")
            {
                v *= 1000000;
            }
            else
            {
                throw (new ArgumentException("Convert.Distance: incorrect unit"));
            }
            return (v);
        }

        /// <summary>
        /// Distance µm to string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String Distance(Int32 value)
        {
            // Tries the units from coarsest to finest and uses the first one that divides the
            // value with no remainder; for example, 20000 gives "2 cm", 1500000 gives "150 cm" and
            // 1234 gives "1234 µm".
            Int32 v = value;
            String result;
            // Zero is checked first because 0 % 1000000 is 0, which would otherwise produce "0 m".
            if (v == 0)
            {
                result = v.ToString() + " µm";
            }
            else if ((v % 1000000) == 0)
            {
                v /= 1000000;
                result = v.ToString() + " m";
            }
            else if ((v % 10000) == 0)
            {
                v /= 10000;
                result = v.ToString() + " cm";
            }
            else if ((v % 1000) == 0)
            {
                v /= 1000;
                result = v.ToString() + " mm";
            }
            else
            {
                result = v.ToString() + " µm";
            }
            return (result);
        }

        /// <summary>
        /// Frequency string to Hz
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int32 Frequency(String value)
        {
            // "10 Hz", "100 kHz"
            String[] values = value.Split(' ');
            if (values.Length != 2)
            {
                throw (new ArgumentException("Convert.Frequency: incorrect parameter"));
            }
            Int32 v;
            v = Int32.Parse(values[0]);
            // Only Hz and kHz are accepted, and Hz is the base, so "100 kHz" gives 100000.
            if (values[1] == "Hz")
            {
            }
            else if (values[1] == "kHz")
            {
                v *= 1000;
            }
            else
            {
                throw (new ArgumentException("Convert.Frequency: incorrect unit"));
            }
            return (v);
        }

        /// <summary>
        /// Frequency Hz to string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String Frequency(Int32 value)
        {
            String result;
            // Every value below 1000 is written in Hz, including zero and negative values.
            if (value < 1000)
            {
                result = value.ToString() + " Hz";
            }
            else if (value < 1000000)
            {
                // Values from 1000 up to 999999 are shown in kHz only when they are whole
                // thousands; for example, 25000 gives "25 kHz", but 2500 stays "2500 Hz".
                result = ((value % 1000) == 0) ? (value / 1000).ToString() + " kHz" : value.ToString() + " Hz";
            }
            else
            {
                // Values of 1,000,000 Hz or more have no unit here, so they are rejected.
                throw (new ArgumentException("Convert.Frequency: incorrect value"));
            }
            return (result);
        }

        /// <summary>
        /// Time string to µs
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int64 Time(String value)
        {
            // +/- support handling
            Int64 support = 1;
            // The "± " marker can appear anywhere in the string. It is removed before splitting,
            // and the final value is doubled; for example, "± 5 ms" becomes "5 ms", which is 5000
            // µs and then 10000.
            if (value.Contains("± "))
            {
                support = 2;
                value = value.Replace("± ", "");
            }
            // "10 ms", "100 µs", "1000 s"
            String[] values = value.Split(' ');
            if (values.Length != 2)
            {
                throw (new ArgumentException("Convert.Time: incorrect parameter"));
            }
            Int64 v;
            v = Int64.Parse(values[0]);
            if (values[1] == "µs")
            {
            }
            else if (values[1] == "ms")
            {
                v *= 1000;
            }
            else if (values[1] == "s")
            {
                v *= 1000000;
            }
            else if (values[1] == "min")
            {
                // 60 × 1000000 = 60,000,000, which still fits in an Int32 constant.
                v *= 60 * 1000000;
            }
            else if (values[1] == "h")
            {
                // The cast makes the product a long, because 3,600,000,000 µs per hour exceeds the
                // Int32 range.
                v *= (Int64)60 * 60 * 1000000;
            }
            else
            {
                throw (new ArgumentException("Convert.Time: incorrect unit"));
            }
            // exchange switch points or pulses support
            v *= support;
            return (v);
        }

        /// <summary>
        /// Time µs to string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String Time(Int64 value)
        {
            // Divides out factors of 1000 at most twice, so i ends as 0 (µs), 1 (ms) or 2 (s). Any
            // remainder stops the loop and keeps the finer unit.
            Int64 v = value;
            Int32 i = 0;
            // The v >= 1000 test fails for negative values, so any negative time is written in µs;
            // for example, -5000 gives "-5000 µs".
            while ((v >= 1000) && (i < 2))
            {
                if ((v % 1000) != 0) 
                {
                    break;
                }
                v /= 1000;
                i++;
            }
            String result = "";
            if (i == 0)
            {
                result = v.ToString() + " µs";
            }
            else if (i == 1)
            {
                result = v.ToString() + " ms";
            }
            else if (i == 2)
            {
                // Once the value is in whole seconds, factors of 60 are divided out at most twice,
                // moving to min and then h. For example, 7,200,000,000 µs becomes 7200 s, then 120
                // min, then "2 h", while 90,000,000 µs stops at "90 s" because 90 % 60 is 30.
                i = 0;
                while ((v >= 60) && (i < 2))
                {
                    if ((v % 60) != 0)
                    {
                        break;
                    }
                    v /= 60;
                    i++;
                }
                if (i == 0)
                {
                    result = v.ToString() + " s";
                }
                else if (i == 1)
                {
                    result = v.ToString() + " min";
                }
                else if (i == 2)
                {
                    result = v.ToString() + " h";
                }
            }
            return (result);
        }
        /// <summary>
        /// Time µs to string with fix unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static String Time(Int64 value, String unit)
        {
            // Uses integer division, which truncates toward zero, so 1500 µs with "ms" gives "1
            // ms". Hours are not accepted here, unlike in the parser.
            String result;
            if (unit == "µs")
            {
                result = value.ToString() + " µs";
            }
            else if (unit == "ms")
            {
                value /= 1000;
                result = value.ToString() + " ms";
            }
            else if (unit == "s")
            {
                value /= 1000000;
                result = value.ToString() + " s";
            }
            else if (unit == "min")
            {
                value /= (60 * 1000000);
                result = value.ToString() + " min";
            }
            else
            {
                throw (new ArgumentException("Convert.Time: unsupported unit"));
            }
            return (result);
        }

        /// <summary>
        /// Voltage string to nV
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int64 Voltage(String value)
        {
            // +/- support handling
            Int64 support = 1;
            // Same "± " handling as Time(String): "± 2 mV" becomes 2,000,000 nV, which is then
            // doubled to 4,000,000.
            if (value.Contains("± "))
            {
                support = 2;
                value = value.Replace("± ", "");
            }
            // "10 µV", "100 mV", "1000 V"
            String[] values = value.Split(' ');
            if (values.Length != 2)
            {
                throw (new ArgumentException("Convert.Time: incorrect parameter"));
            }
            Int64 v;
            v = Int64.Parse(values[0]);
            if (values[1] == "nV")
            {
            }
            else if (values[1] == "µV")
            {
                v *= 1000;
            }
            else if (values[1] == "mV")
            {
                v *= 1000000;
            }
            else if (values[1] == "V")
            {
                // 1000000000 fits in an Int32 constant and is multiplied into the long v.
                v *= 1000000000;
            }
            else
            {
                throw (new ArgumentException("Convert.Voltage: incorrect unit"));
            }
            // exchange switch points or pulses support
            v *= support;
            return (v);
        }

        /// <summary>
        /// Voltage nV to string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String Voltage(Int64 value)
        {
            Int64 v = value;
            Int32 i = 0;
            // Unlike Time(Int64), this compares the absolute value, so negative voltages also move
            // to coarser units; for example, -2,000,000 nV gives "-2 mV". At most three steps are
            // taken, so very large values stay in V.
            while ((System.Math.Abs(v) >= 1000) && (i < 3))
            {
                if ((v % 1000) != 0)
                {
                    break;
                }
                v /= 1000;
                i++;
            }
            String result;
            if (i == 0)
            {
                result = v.ToString() + " nV";
            }
            else if (i == 1)
            {
                result = v.ToString() + " µV";
            }
            else if (i == 2)
            {
                result = v.ToString() + " mV";
            }
            else
            {
                result = v.ToString() + " V";
            }
            return (result);
        }

        /// <summary>
        /// Voltage nV to string with fix unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static String Voltage(Int64 value, String unit)
        {
            // Truncates toward zero to the unit asked for; for example, 2,500,000 nV with "mV"
            // gives "2 mV".
            Int64 v = value;
            String result;
            if (unit == "nV")
            {
                result = v.ToString() + " nV";
            }
            else if (unit == "µV")
            {
                v /= 1000;
                result = v.ToString() + " µV";
            }
            else if (unit == "mV")
            {
                v /= 1000000;
                result = v.ToString() + " mV";
            }
            else if (unit == "V")
            {
                v /= 1000000000;
                result = v.ToString() + " V";
            }
            else
            {
                throw (new ArgumentException("Convert.Voltage: unsupported unit"));
            }
            return (result);
        }

        /// <summary>
        /// Current string to nA
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int64 Current(String value)
        {
            // +/- support handling
            Int64 support = 1;
            // Same "± " doubling as the time and voltage parsers; for example, "± 3 µA" gives 6000
            // nA.
            if (value.Contains("± "))
            {
                support = 2;
                value = value.Replace("± ", "");
            }
            // "10 nA", "100 µA", "1000 mA"
            String[] values = value.Split(' ');
            if (values.Length != 2)
            {
                throw (new ArgumentException("Convert.Current: incorrect parameter"));
            }
            Int64 v;
            v = Int64.Parse(values[0]);
            if (values[1] == "nA")
            {
            }
            else if (values[1] == "µA")
            {
                v *= 1000;
            }
            else if (values[1] == "mA")
            {
                v *= 1000000;
            }
            else if (values[1] == "A")
            {
                v *= 1000000000;
            }
            else
            {
                throw (new ArgumentException("Convert.Current: incorrect unit"));
            }
            // exchange switch points or pulses support
            v *= support;
            return (v);
        }

        /// <summary>
        /// Current nA to string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String Current(Int64 value)
        {
            // Same scaling as Voltage(Int64), over nA, µA, mA and A; for example, 5,000,000 nA
            // gives "5 mA", and 5,000,001 stays in nA.
            Int64 v = value;
            Int32 i = 0;
            while ((System.Math.Abs(v) >= 1000) && (i < 3))
            {
                if ((v % 1000) != 0)
                {
                    break;
                }
                v /= 1000;
                i++;
            }
            String result;
            if (i == 0)
            {
                result = v.ToString() + " nA";
            }
            else if (i == 1)
            {
                result = v.ToString() + " µA";
            }
            else if (i == 2)
            {
                result = v.ToString() + " mA";
            }
            else
            {
                result = v.ToString() + " A";
            }
            return (result);
        }

        /// <summary>
        /// Current nA to string with fix unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static String Current(Int64 value, String unit)
        {
            // Truncates toward zero with integer division; for example, 1999 nA with "µA" gives "1
            // µA".
            Int64 v = value;
            String result;
            if (unit == "nA")
            {
                result = v.ToString() + " nA";
            }
            else if (unit == "µA")
            {
                v /= 1000;
                result = v.ToString() + " µA";
            }
            else if (unit == "mA")
            {
                v /= 1000000;
                result = v.ToString() + " mA";
            }
            else if (unit == "A")
            {
                v /= 1000000000;
                result = v.ToString() + " A";
            }
            else
            {
                throw (new ArgumentException("Convert.Current: unsupported unit"));
            }
            return (result);
        }

        /// <summary>
        /// Dose string to pM
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int64 Dose(String value)
        {
            // "10 pM", "100 nM", "1000 µM"
            String[] values = value.Split(' ');
            // Dose has no "± " handling, so a string with that marker has three tokens and is
            // rejected here.
            if (values.Length != 2)
            {
                throw (new ArgumentException("Convert.Dose: incorrect parameter"));
            }
            Int64 v;
            v = Int64.Parse(values[0]);
            // The base is pM; "100 nM" gives 100000, and "1 mM" gives 1,000,000,000.
            if (values[1] == "pM")
            {
            }
            else if (values[1] == "nM")
            {
                v *= 1000;
            }
            else if (values[1] == "µM")
            {
                v *= 1000000;
            }
            else if (values[1] == "mM")
            {
                v *= 1000000000;
            }
            else
            {
                throw (new ArgumentException("Convert.Dose: incorrect unit"));
            }
            return (v);
        }

        /// <summary>
        /// Dose pM to string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String Dose(Int64 value)
        {
            Int64 v = value;
            Int32 i = 0;
            // The loop runs at most three times, so i is always between 0 and 3 and one of the
            // branches below always sets the result; for example, 2,000,000 pM gives "2 µM".
            while ((System.Math.Abs(v) >= 1000) && (i < 3))
            {
                if ((v % 1000) != 0)
                {
                    break;
                }
                v /= 1000;
                i++;
            }
            String result = "";
            if (i == 0)
            {
                result = v.ToString() + " pM";
            }
            else if (i == 1)
            {
                result = v.ToString() + " nM";
            }
            else if (i == 2)
            {
                result = v.ToString() + " µM";
            }
            else if (i == 3)
            {
                result = v.ToString() + " mM";
            }
            return (result);
        }

        /// <summary>
        /// Temperature string to °C
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int32 Temperature(String value)
        {
            // +/- support handling
            Int32 support = 1;
            // The doubling is done in Int32, so "± 40 °C" gives 80.
            if (value.Contains("± "))
            {
                support = 2;
                value = value.Replace("± ", "");
            }
            // "*100 °C"
            String[] values = value.Split(' ');
            // The second token is not compared with any unit; only the count of tokens is checked,
            // and the first token is parsed.
            if (values.Length != 2)
            {
                throw (new ArgumentException("Convert.Temperature: incorrect parameter"));
            }
            return (Int32.Parse(values[0]) * support);
        }

        /// <summary>
        /// Temperature °C to string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String Temperature(Int32 value)
        {
            Int64 v = value;
            Int32 i = 0;
            while ((System.Math.Abs(v) >= 1000) && (i < 3))
            {
                if ((v % 1000) != 0)
                {
                    break;
                }
                v /= 1000;
                i++;
            }
            // The string is built from the unchanged parameter, so 25 gives "25 °C" and 25000
            // gives "25000 °C".
            return (value.ToString() + " °C");
        }
    }
}
