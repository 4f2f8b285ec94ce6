/*
 * Pairs one unit's UnitInfo with a list of time stamps; the parameterless constructor uses
 * UnitInfo.Invalid, and the two-argument one keeps the caller's list itself.
 */
using System.Collections.Generic;

namespace Branelor.CMOS.Base
{
	public class TimeStampData
	{
		public UnitInfo UnitInfo { get; set; }
		public List<long> TimeStamps { get; set; }

		public TimeStampData()
		{
			UnitInfo = UnitInfo.Invalid;
			TimeStamps = new List<long>();
		}

		public TimeStampData(UnitInfo unitInfo)
		{
			UnitInfo = unitInfo;
			TimeStamps = new List<long>();
		}

		public TimeStampData(UnitInfo unitInfo, List<long> timeStamps)
		{
			UnitInfo = unitInfo;
			TimeStamps = timeStamps;
		}
	}
}
