using System;

namespace Branelor.DataStream
{
	/// <summary>
	/// Type of unit
	/// </summary>
	public enum enUnit
	{
		/// <summary>
		/// No unit or undefined
		/// </summary>
		NoUnit,
		/// <summary>
		/// Generic symbol
		/// </summary>
		Symbol,
		/// <summary>
		/// Seconds
		/// </summary>
		s,
		/// <summary>
		/// Meters
		/// </summary>
		m,
		/// <summary>
		/// Kilograms
		/// </summary>
		kg,
		/// <summary>
		/// Amperes
		/// </summary>
		A,
		/// <summary>
		///	Kelvin
		/// </summary>
		K,
		/// <summary>
		/// Mol (Amount of substance)
		/// </summary>
		mol,
		/// <summary>
		/// Candela (luminous intensity)
		/// </summary>
		cd,
		/// <summary>
		/// Volts
		/// </summary>
		V,
		/// <summary>
		///	Ohm (electric resistance)
		/// </summary>
		ohm,
		/// <summary>
		/// Siemens (electric conductance)
		/// </summary>
		S,
		/// <summary>
		/// Hertz (Frequency)
		/// </summary>
		Hz,
		/// <summary>
		///	Square meters (area)
		/// </summary>
		sqm,
		/// <summary>
		/// Liters (volume)
		/// </summary>
		l,
		/// <summary>
		///	Bits per second
		/// </summary>
		Bps,
		/// <summary>
		/// gramm
		/// </summary>
		g,			
		/// <summary>
		/// Degrees per second
		/// </summary>
		DegreePerSecond,
		/// <summary>
		/// Degrees Celsius (temperature)
		/// </summary>
		DegreeCelsius,
		/// <summary>
		/// Bytes (amount of data)
		/// </summary>
		Byte,
		/// <summary>
		/// Decibel (ratio)
		/// </summary>
		dB,
		/// <summary>
		/// AD converter counts
		/// </summary>
		ADC,
		/// <summary>
		/// MEA60 readout values
		/// </summary>
		MEA60_Readout,
	}

	/// <summary>
	/// Representation of a unit
	/// </summary>
	public class Unit
	{
		/// <summary>
		/// Type of unit.
		/// </summary>
		public enUnit Type { get; private set; }
		/// <summary>
		/// Exponent of the unit for shifting the value.
		/// </summary>
		public int Exponent { get; private set; }
		/// <summary>
		/// Symbol, ex. mm
		/// </summary>
		public string Symbol { get { return ToSymbol(Type, Exponent); } }

		/// <summary>
		/// Unit constructor.
		/// </summary>
		/// <param name="type">Type of the unit.</param>
		/// <param name="exponent">Exponent of the unit.</param>
		public Unit(enUnit type, int exponent)
		{
			Type = type;
			Exponent = exponent;
		}

		/// <summary>
		/// Unit constructor, exponent 0.
		/// </summary>
		/// <param name="type">Type of the unit.</param>
		public Unit(enUnit type)
			: this(type, 0)
		{
		}

		public Unit(Unit unit)
		{
			Type = unit.Type;
			Exponent = unit.Exponent;
		}

		public Unit()
		{
			Type = enUnit.NoUnit;
			Exponent = 0;
		}

		public void Copy(Unit unit)
		{
			Type = unit.Type;
			Exponent = unit.Exponent;
		}

		private static string ToSymbol(enUnit type, int exponent)
		{
			string val = "";

			switch (type)
			{
				case enUnit.NoUnit:
					val = "NoUnit";
					break;
				case enUnit.sqm:
					switch (exponent)
					{
						case -12:
							val = "µm²";
							break;
						case -6:
							val = "mm²";
							break;
						case -4:
							val = "cm²";
							break;
						case 0:
							val = "m²";
							break;
						default:
							val = "Unit Error";
							break;
					}
					break;
				case enUnit.kg:
					switch (exponent)
					{
						case -12:
							val = "ng";
							break;
						case -9:
							val = "µg";
							break;
						case -6:
							val = "mg";
							break;
						case -3:
							val = "g";
							break;
						case 0:
							val = "Kg";
							break;
						case 3:
							val = "Mg";
							break;
						default:
							break;
					}
					break;			
				case enUnit.ohm:
					val = GetPrefix(exponent) + "Ω";
					break;				
				case enUnit.Symbol:
					break;
				case enUnit.DegreeCelsius:
					val = GetPrefix(exponent) + "°C";
					break;
				case enUnit.Byte:
					val = GetPrefix(exponent) + "B";
					break;
				case enUnit.s:
				case enUnit.m:
				case enUnit.V:
				case enUnit.A:
				case enUnit.S:
				case enUnit.Hz:				
				case enUnit.Bps:
				case enUnit.cd:
				case enUnit.mol:
				case enUnit.K:				
				case enUnit.DegreePerSecond:
				case enUnit.g:
				case enUnit.l:
				default:				
					val = GetPrefix(exponent) + type.ToString();
					break;
			}

			return val;
		}

		private static string GetPrefix(int exponent)
		{
			string prefix;

			switch (exponent)
			{
				case -12:
					prefix = "p";
					break;
				case -9:
					prefix = "n";
					break;
				case -6:
					prefix = "µ";
					break;
				case -3:
					prefix = "m";
					break;
				case -2:
					prefix = "c";
					break;
				case -1:
					prefix = "d";
					break;
				case 0:
					prefix = "";
					break;
				case 3:
					prefix = "k";
					break;
				case 6:
					prefix = "M";
					break;
				case 9:
					prefix = "G";
					break;
				default:
					prefix = "Prefix Error";
					break;
			}

			return prefix;
		}

		private bool IsUnitValid(enUnit type, int exponent)
		{
			switch (type)
			{
				case enUnit.NoUnit:
				case enUnit.Symbol:
					return true;
				case enUnit.sqm:
					switch (exponent)
					{
						case -12:
						case -6:
						case -4:
						case 0:
							return true;
						default:
							return false;
					}
				case enUnit.kg:
					switch (exponent)
					{
						case -12:
						case -9:
						case -6:
						case -3:
						case 0:
							return true;
						default:
							return false;
					}
				case enUnit.Bps:
					switch (exponent)
					{
						case 0:
						case 3:
						case 6:
							return true;
						default:
							return false;
					}
				case enUnit.K:
				case enUnit.cd:
				case enUnit.g:
				case enUnit.DegreePerSecond:
					switch (exponent)
					{
						case -3:
						case 0:
							return true;
						default:
							return false;
					}
				case enUnit.m:
				case enUnit.mol:
				case enUnit.l:
					switch (exponent)
					{
						case -9:
						case -6:
						case -3:
						case 0:
							return true;
						default:
							return false;
					}
				case enUnit.ohm:
				case enUnit.Hz:
					switch (exponent)
					{
						case -3:
						case 0:
						case 3:
						case 6:
						case 9:
							return true;
						default:
							return false;
					}
				case enUnit.s:
				case enUnit.A:
				case enUnit.V:
				case enUnit.S:
					switch (exponent)
					{
						case -12:
						case -9:
						case -6:
						case -3:
						case -2:
						case -1:
						case 0:
						case 3:
							return true;
						default:
							return false;
					}
				default:
					return false;
			}
		}

		public override string ToString()
		{
			return Symbol;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			Unit unit = obj as Unit;
			if ((Object)unit == null)
			{
				return false;
			}

			return (Type == unit.Type) && (Exponent == unit.Exponent) && (Symbol == unit.Symbol);
		}

		public bool Equals(Unit unit)
		{
			if ((Object)unit == null)
			{
				return false;
			}

			return (Type == unit.Type) && (Exponent == unit.Exponent) && (Symbol == unit.Symbol);
		}

		public override int GetHashCode()
		{
			return Type.GetHashCode() ^ Exponent ^ Symbol.GetHashCode();
		}

		public static bool operator ==(Unit unit1, Unit unit2)
		{
			if ((object)unit1 == unit2)
			{
				return true;
			}

			if ((object)unit1 == null || (object)unit2 == null)
			{
				return false;
			}

			return (unit1.Type == unit2.Type) && (unit1.Exponent == unit2.Exponent) && (unit1.Symbol == unit2.Symbol);
		}

		public static bool operator !=(Unit unit1, Unit unit2)
		{
			return !(unit1 == unit2);
		}
	}
}
