/*
 * Turns a set of per-sensor raw data packets into one color-mapped bitmap of the chip region and
 * raises EvtData with it. Settings changes only set flags under a lock, and Work applies them at
 * the start of its next call. Work then picks the color range, either from settings or from the
 * data. CreateBitmap places each sensor's region of interest and optionally scales the image, and
 * GetTimeStamp picks a packet time. SensorRois must be assigned before Work is called, because
 * only packets whose key has a region are drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Branelor.DataStream;

namespace Branelor.CMOS.GuiTools
{
    public class MapCreator
    {
        #region Event handling
        public event Action<DataEventArgs> EvtData;

        public class DataEventArgs : EventArgs
        {
            public long TimeStamp { get; private set; }
            public bool UpdateColors { get; private set; }
            public long MapMin { get; private set; }
            public long MapMax { get; private set; }
            public List<Color> Colors { get; private set; }
            /// <summary>
            /// The bitmap is created fresh for each event and is not disposed by MapCreator after
            /// it is handed out.
            /// </summary>
            public Bitmap Map { get; private set; }

            public DataEventArgs(long timeStamp, Bitmap bm, bool updateColors, long mapMin, long mapMax, List<Color> colors)
            {
                TimeStamp = timeStamp;
                Map = bm;
                UpdateColors = updateColors;
                MapMin = mapMin;
                MapMax = mapMax;
                Colors = colors;
            }
        }
        #endregion
        #region Public members

        public Dictionary<int, InfoFrame> SensorRois
        {
            get { return sensorRois; }
            set
            {
                lock (updateSettings)
                {
                    sensorRois = value;
                }
            }
        }

        public SettingsMapCreator Settings
        {
            get { return settings; }
            set
            {
                lock (updateSettings)
                {
                    // Moves the event subscriptions from the old settings object to the new one,
                    // so the old object no longer raises flags. updateAll makes the next Work
                    // rebuild everything from the new object.
                    settings.EvtReset -= OnSettingsEvtReset;
                    settings.EvtMinMax -= OnSettingsEvtMinMax;
                    settings = value;
                    settings.EvtReset += OnSettingsEvtReset;
                    settings.EvtMinMax += OnSettingsEvtMinMax;
                    updateAll = true;
                }
            }
        }

        public Frame ChipRegion
        {
            get { return chipRegion; }
            set
            {
                lock (updateSettings)
                {
                    chipRegion = value;
                }
            }
        }
        #endregion

        #region Private members

        private ColorMap colorMap;
        private InterpolationMode interpolation;
        private Frame chipRegion;
        private Dictionary<int, InfoFrame> sensorRois;
        private SettingsMapCreator settings;
        private object updateSettings = new object();
        private bool updateColors = true;
        private bool updateMinMax;
        private bool updateAll;
        /// <summary>
        /// With both sizes at 1, CreateBitmap returns the chip bitmap without scaling.
        /// </summary>
        private int sensorWidth = 1;
        private int sensorHeight = 1;
        #endregion

        public MapCreator(string name)
        {
            settings = new SettingsMapCreator("Settings" + name);
            settings.EvtReset += OnSettingsEvtReset;
            settings.EvtMinMax += OnSettingsEvtMinMax;

            // updateAll starts false, so Work uses this default map until a reset event arrives or
            // Settings is assigned.
            colorMap = new ColorMap(enColorMap.BlueRed, false);

            ChipRegion = new Frame(1, 1, 1, 1);
        }

        private void OnSettingsEvtMinMax(SettingsMapCreator.SettingsEventArgs obj)
        {
            lock (updateSettings)
            {
                // Only flags the change. Work copies the new range into colorMap under the same
                // lock before it draws.
                updateMinMax = true;
            }
        }

        private void OnSettingsEvtReset()
        {
            lock (updateSettings)
            {
                updateAll = true;
            }
        }

        public void Initialize()
        {
        }

        public void Work(Dictionary<int, RawDataPacket<int>> packets)
        {
            lock (updateSettings)
            {
                if (updateAll)
                {
                    colorMap.Create(Settings.ColorMap, Settings.InvertMap);
                    colorMap.Min = Settings.Min;
                    colorMap.Max = Settings.Max;
                    interpolation = Settings.Interpolation;
                    sensorHeight = Settings.SensorSize.Height;
                    sensorWidth = Settings.SensorSize.Width;
                    updateAll = false;
                }
                // After a full update this copies the same range again, and the step is harmless.
                if (updateMinMax)
                {
                    colorMap.Min = Settings.Min;
                    colorMap.Max = Settings.Max;
                    updateMinMax = false;
                }
            }

            // Auto mode overrides the manual range on every call. For example, values {3, 7, -2}
            // across the regions give Min -2 and Max 7, and an empty packet set gives 0 to 1.
            if (Settings.AutoMinMax)
            {
                if (packets.Count == 0)
                {
                    colorMap.Min = 0;
                    colorMap.Max = 1;
                }
                else
                {
                    long max = long.MinValue;
                    long min = long.MaxValue;
                    foreach (int idx in packets.Keys)
                    {
                        if (SensorRois.ContainsKey(idx))
                        {
                            // Only the first channel, Data[0], of each packet is read, both here
                            // and in CreateBitmap.
                            for (int j = 0; j < packets[idx].Data[0].Data.Length; j++)
                            {
                                if (min > packets[idx].Data[0].Data[j])
                                {
                                    min = packets[idx].Data[0].Data[j];
                                }
                                if (max < packets[idx].Data[0].Data[j])
                                {
                                    max = packets[idx].Data[0].Data[j];
                                }
                            }
                        }
                    }
                    colorMap.Min = min;
                    colorMap.Max = max;
                }
            }

            Bitmap bm = CreateBitmap(packets);
            long timestamp = GetTimeStamp(packets);
            // The Min and Max passed out are the values actually used for coloring this frame.
            if (EvtData != null) EvtData(new DataEventArgs(timestamp, bm, updateColors, colorMap.Min, colorMap.Max, colorMap.CurrentMap));
        }

        private Bitmap CreateBitmap(Dictionary<int, RawDataPacket<int>> packets)
        {
            // One pixel per chip position before any scaling.
            Bitmap bmTot = new Bitmap(chipRegion.Width, chipRegion.Height);
            foreach (int idx in packets.Keys)
            {
                if (SensorRois.ContainsKey(idx))
                {
                    InfoFrame roi = SensorRois[idx];
                    int width = roi.Frame.Width;
                    int height = roi.Frame.Height;
                    Bitmap bm = new Bitmap((int)width, (int)height);
                    int j = 0;
                    // Height is the inner loop, so samples fill the region column by column. With
                    // width 2 and height 3, samples 0 to 2 go to column 0 and samples 3 to 5 to
                    // column 1. The data must hold at least width × height samples.
                    for (int w = 0; w < width; w++)
                    {
                        for (int h = 0; h < height; h++)
                        {
                            bm.SetPixel(w, h, colorMap.GetColor(packets[idx].Data[0].Data[j]));
                            j++;
                        }
                    }
                    Graphics g = Graphics.FromImage(bmTot);
                    // Nearest neighbour with a half-pixel offset maps each sample onto exactly one
                    // target pixel, without blending or a half-pixel shift.
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    // Region coordinates are treated as starting at 1, so Left 1 and Top 1 draw at
                    // pixel (0, 0).
                    int left = (int)roi.Frame.Left - 1;
                    int top = (int)roi.Frame.Top - 1;
                    g.DrawImage((Image)bm, left, top, (int)width, (int)height);
                    g.Dispose();
                    bm.Dispose();
                }
            }

            if (sensorHeight > 1 || sensorWidth > 1)
            {
                // Scales the whole chip by the sensor size using the configured interpolation. For
                // example, a 64×32 chip with a 4×4 sensor size gives 256×128. The unscaled bitmap
                // is disposed and the scaled one is returned.
                Bitmap bmTotInterpolated = new Bitmap((int)chipRegion.Width * sensorWidth, (int)chipRegion.Height * sensorHeight);
                Graphics g = Graphics.FromImage(bmTotInterpolated);
                g.InterpolationMode = interpolation;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.DrawImage((Image)bmTot, 0, 0, (int)chipRegion.Width * sensorWidth, (int)chipRegion.Height * sensorHeight);
                g.Dispose();
                bmTot.Dispose();

                return bmTotInterpolated;
            }
            return bmTot;
        }

        private long GetTimeStamp(Dictionary<int, RawDataPacket<int>> packets)
        {
            long time = -1;
            bool update = true;
            // update stays true, so time ends as From of the last packet with a region in
            // dictionary enumeration order, or -1 when no packet has a region.
            foreach (int idx in packets.Keys)
            {
                if (SensorRois.ContainsKey(idx))
                {
                    if (packets[idx].From != time)
                    {
                        if (update)
                        {
                            time = packets[idx].From;
                        }
                    }
                }
            }
            return time;
        }
    }
}
