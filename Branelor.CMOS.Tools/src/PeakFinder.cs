/*
 * Turns per-sensor values into the IDs of sensors that sit on activity peaks of the electrode
 * grid. When the extract method is SpatialFilter, Process writes each value into a one-frame map
 * at its grid position, optionally Gaussian-smooths the map, and finds local maxima of the
 * smoothed map. It keeps only maxima whose unsmoothed value reaches MinimumSpikes. Any other
 * extract method returns an empty list. The constructor does not set SettingsCMosMea, so it must
 * be assigned before Process runs this branch.
 */
using System.Collections.Generic;
using System.Linq;
          using Branelor.DataStream;
          using Branelor.CMOS.DeviceSettings;
using BranelorFilterLib;

namespace Branelor.CMOS.Tools
{
    public class PeakFinder
    {
        public SettingsPeakFinder Settings { get; private set; }

        public SettingsCMOSMea SettingsCMosMea { get; set; }

        public PeakFinder()
        {
            Settings = new SettingsPeakFinder("SettingsSpikePeakActivity");
        }

        #region public methods

        public List<int> Process(Dictionary<int, int> sensorValues)
        {
            List<int> result = new List<int>();

            if (Settings.ExtractMethod == enExtractMethod.SpatialFilter)
            {
                DataBlock<double> activityMap = new DataBlock<double> (new[]{1, SettingsCMosMea.SensorFrame.Width, SettingsCMosMea.SensorFrame.Height}, new DataBlockMeta ());

                foreach (int sensorID in sensorValues.Keys)
                {
                    var sensorInfo = SettingsCMosMea.GetSensorInfo(sensorID);
                    // Grid coordinates from the sensor info are 1-based and the map is 0-based,
                    // hence the -1; the reverse lookup after peak finding adds the 1 back.
                    activityMap.Set(0, sensorInfo.GridX - 1, sensorInfo.GridY - 1, (double) sensorValues[sensorID]);
                }

                DataBlock<double> smoothed = activityMap;

                if (Settings.SpatialFilterSmoothing > 0)
                {
                    smoothed = new DataBlock<double>(activityMap);
                    
                    BranelorFilterLib.SpaceFilter.Gaussian.ApplyStatic(smoothed, (double) Settings.SpatialFilterSmoothing, BorderHandlingMethod.Mirror);
                }
                    
                foreach (var max in smoothed.Get2D(0).FindLocalMax().Where(tuple => activityMap.Get(0, tuple.Item1, tuple.Item2) >= Settings.MinimumSpikes))
                {
                    int sensorID = SettingsCMosMea.GetSensorInfo(max.Item1 + 1, max.Item2 + 1).ID;

                    result.Add(sensorID);
                }
            }

            return result;
        }

        #endregion
    }
}
