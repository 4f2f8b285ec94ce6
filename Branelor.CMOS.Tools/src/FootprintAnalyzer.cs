/*
 * Estimates the noise of spike-triggered averages for each recorded unit, detects spikes in those
 * averages, and traces each unit's axon across the sensor grid. CollectStdDevData fills a shared
 * averaging buffer and the StaStdDevs map, and it stores the sample tick. ExtractSpikes uses those
 * stored deviations as per-sensor noise and copies the tick into its output, so it must run
 * afterwards. ExtractNetworkLayout turns each unit's spikes into per-sensor latencies, picks a
 * late-firing endpoint, weights grid edges by activity scores, finds a shortest path from soma to
 * endpoint, smooths it and divides its length by the latency difference to get a conduction
 * velocity. SettingsCMosMea must be assigned before any grid method runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Diagnostics;

using BranelorFilterLib.SpaceFilter;

using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Storage;
using MathNet.Numerics.Statistics;

using Branelor.DataStream;
using Branelor.CMOS.DeviceSettings;
using Branelor.Hdf5.FileIO;
using Branelor.MathTools.SignalProcessing;
using Branelor.CMOS.Base;


namespace Branelor.CMOS.Tools
{
    /// <summary>
    /// Analyzer whose instance state is shared between the collection, spike extraction and layout
    /// steps: settings, stored deviations, averaging buffer and tick. The sensor adjacency cache is
    /// static, so every instance shares it.
    /// </summary>
    public class FootprintAnalyzer
    {
        #region Type

        /// <summary>
        /// Named set of per-sensor standard deviations for one unit, written to and read from HDF5
        /// as a one-dimensional table of (sensor ID, deviation) records.
        /// </summary>
        public class StaStdDev
        {
            public static string Type = "StaStdDev";
            /// <summary>
            /// Fixed GUID that goes, with Type, into every ID the constructor builds; instances
            /// differ only in their label and a new random GUID.
            /// </summary>
            public static System.Guid TypeID = new System.Guid("A056832A-013D-4215-B8A6-CB1DEBEB1C56");


            public Hdf5.FileIO.Identifier OwnerID { get; private set; }
            public Hdf5.FileIO.Identifier ID { get; private set; }

            /// <summary>
            /// Maps sensor ID to the estimated deviation; the constructor stores the dictionary it
            /// is given, and ToData adds into it.
            /// </summary>
            public Dictionary<int, double> StdDevs { get; }

            public StaStdDev(Identifier ownerID, string instance, Dictionary<int, double> stdDevs)
            {
                this.OwnerID = ownerID;
                this.ID = new Identifier(StaStdDev.Type, StaStdDev.TypeID, instance, Guid.NewGuid());
                this.StdDevs = stdDevs;
            }

            ulong[] dim;
            /// <summary>
            /// Returns the record count as the single table dimension, so 1024 stored sensors gives
            /// {1024}; the array is rebuilt on each call, so it follows later changes to StdDevs.
            /// </summary>
            public ulong[] GetDimension()
            {
                dim = new ulong[1] { (ulong)StdDevs.Count };
                return dim;
            }

            /// <summary>
            /// Field layout of one record; its order matches ToArray, which writes the int key
            /// before the double value.
            /// </summary>
            public List<Tuple<string, enRawDataType>> GetHdf5Type()
            {
                List<Tuple<string, enRawDataType>> hdf5Type = new List<Tuple<string, enRawDataType>>();
                hdf5Type.Add(new Tuple<string, enRawDataType>("SensorID", enRawDataType.Int));
                hdf5Type.Add(new Tuple<string, enRawDataType>("SdtDev", enRawDataType.Double));
                return hdf5Type;
            }

            /// <summary>
            /// Writes each entry as a 4-byte int followed by an 8-byte double, 12 bytes per sensor,
            /// in dictionary enumeration order. Disposing the writer flushes it, and
            /// MemoryStream.ToArray still returns the bytes after the stream is closed.
            /// </summary>
            public byte[] ToArray()
            {
                var ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);
                foreach (var staStdDev in StdDevs)
                {
                    bw.Write(staStdDev.Key);
                    bw.Write(staStdDev.Value);
                }
                bw.Dispose();
                return ms.ToArray();
            }

            /// <summary>
            /// Reads 12-byte (int, double) pairs until the buffer ends and adds them to StdDevs. A
            /// key already present makes Dictionary.Add throw. A length that is not a multiple of
            /// 12 ends in an end-of-stream exception from the reader.
            /// </summary>
            public void ToData(byte[] buffer)
            {
                var ms = new MemoryStream(buffer);
                BinaryReader br = new BinaryReader(ms);
                while(ms.Position != ms.Length)
                {
                    StdDevs.Add(br.ReadInt32(), br.ReadDouble());
                }
                br.Dispose();
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Converts between 1-based sensor IDs and the 0-based indices of the latency and score
        /// arrays; ID 5 has Index 4. FromIndex(int.MinValue) is the "no sensor" value that
        /// FindEndPoint returns and TrackAxon tests through Index.
        /// </summary>
        private struct SensorID
        {

            static public SensorID FromID(int id)
            {
                return new SensorID(id);
            }

            static public SensorID FromIndex(int index)
            {
                return new SensorID(index + 1);
            }

            public int ID { get; }

            public int Index { get { return ID - 1; } }

            private SensorID(int id)
            {
                this.ID = id;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The detector starts with the spike-detector settings held in Settings.
        /// </summary>
        public FootprintAnalyzer()
        {
            Settings = new SettingsFootprintAnalyzer("SettingsFootprintAnalyzer");
            StaStdDevs = new Dictionary<int, StaStdDev>();
            this.spikeDetector = new SpikeDetector();
            this.spikeDetector.Settings = Settings.SpikeDetector;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Sensor grid description that every layout method uses for ID-to-grid lookups, frame size
        /// and pitch; the constructor does not set it.
        /// </summary>
        public SettingsCMOSMea SettingsCMosMea { get; set; }

        SpikeDetector spikeDetector { get; set; }

        public SettingsFootprintAnalyzer Settings { get; set; }

        /// <summary>
        /// Filled by CollectStdDevData and keyed by unit ID; ExtractSpikes produces no spikes for a
        /// unit that has no entry here.
        /// </summary>
        public Dictionary<int, StaStdDev> StaStdDevs { get; }

        #endregion

        #region Fields

        /// <summary>
        /// Running sums of sensor data around event timestamps, kept per unit and per ROI; they
        /// grow across calls to CollectStdDevData until Clear is called.
        /// </summary>
        DataBufferSta stdDevBuffer = new DataBufferSta();

        /// <summary>
        /// A score below this counts as zero; when both ends of an edge fall below it, ExtractEdges
        /// treats the edge as outside the active area.
        /// </summary>
        private const double outsideScoreThreshold = 1e-16;
        /// <summary>
        /// Edge cost per straight grid step between two outside sensors; a diagonal step costs this
        /// times the square root of two.
        /// </summary>
        private const double OutsideScore = 1.0;
        /// <summary>
        /// Largest latency difference, in timestamp units, that lets a neighbour support an
        /// endpoint candidate; a difference of exactly 40 does not count.
        /// </summary>
        private const long validEndpointLatencyDifference = 40;

        #endregion

        #region Methods

        /// <summary>
        /// Sample tick of the last sensor data passed to CollectStdDevData, written into the
        /// metadata of each spike buffer built later.
        /// </summary>
        long tick;

        /// <summary>
        /// Drops the stored deviations and averaging sums so the next collection starts empty; the
        /// tick and the adjacency cache are kept.
        /// </summary>
        public void Clear()
        {
            StaStdDevs.Clear();
            stdDevBuffer.Clear();
        }

        /// <summary>
        /// For each ROI, selects units with at least minimumEventCount timestamps. It then
        /// processes those units in parallel, adding the sensor data around each timestamp to the
        /// unit's average and estimating one standard deviation per sensor from the accumulated
        /// buffer. Each ROI pass replaces the unit's StaStdDevs entry.
        /// </summary>
        public void CollectStdDevData(DataBufferTimestamp timeStampBuffer, int minimumEventCount, DataBufferSensor<double> sensorData, CancellationToken cancellationToken)
        {
            this.tick = sensorData.Tick;
            foreach (int roiID in sensorData.Entities.Keys)
            {

                List<UnitInfo> selected = new List<UnitInfo>();

                foreach (var source in timeStampBuffer.SelectedUnits)
                {
                    // A unit with fewer events than the minimum, for example 4 events against a
                    // minimum of 5, is skipped for this ROI.
                    if (timeStampBuffer.Get(source.ID).TimeStamps.Count >= minimumEventCount)
                    {
                        selected.Add(timeStampBuffer.Get(source.ID).UnitInfo.Copy());
                    }
                }

                // Units are processed concurrently; the lock below serializes the writes to
                // StaStdDevs.
                System.Threading.Tasks.Parallel.ForEach(selected, (sourceInfo, loopstate) =>
                {
                    var timeStamps = timeStampBuffer.Get(sourceInfo);

                    // A buffer entry is created the first time a unit is seen and again for each
                    // new ROI of an existing unit, with the same window length and sensor shape
                    // both times.
                    if (!stdDevBuffer.Exist(sourceInfo.ID))
                    {
                        // The first dimension is the number of samples in the window: From -1000,
                        // To 2000 and a tick of 50 give 3000 / 50 = 60, and the int cast truncates
                        // any remainder. The other two are the ROI's sensor dimensions.
                        int[] dims = new int[]
                        {
                            (int)(Math.Abs(Settings.StdDevTo - Settings.StdDevFrom) / sensorData.Entities[roiID].Meta.Tick),
                            sensorData.Entities[roiID].Dims[1], sensorData.Entities[roiID].Dims[2]
                        };

                        var dataBuffStaMeta = new DataBlockMeta(sensorData.Entities[roiID].Meta);
                        dataBuffStaMeta.From = Settings.StdDevFrom;
                        dataBuffStaMeta.To = Settings.StdDevTo;
                        this.stdDevBuffer.Create(sourceInfo.ID, sourceInfo, roiID, dataBuffStaMeta, dims);
                    }
                    else if (!stdDevBuffer.Exist(sourceInfo.ID, roiID))
                    {
                        int[] dims = new int[]
                        {
                            (int)(Math.Abs(Settings.StdDevTo - Settings.StdDevFrom) / sensorData.Entities[roiID].Meta.Tick),
                            sensorData.Entities[roiID].Dims[1], sensorData.Entities[roiID].Dims[2]
                        };

                        var dataBuffStaMeta = new DataBlockMeta(sensorData.Entities[roiID].Meta);
                        dataBuffStaMeta.From = Settings.StdDevFrom;
                        dataBuffStaMeta.To = Settings.StdDevTo;
                        stdDevBuffer.Create(sourceInfo.ID, sourceInfo, roiID, dataBuffStaMeta, dims);
                    }


                    // Each event adds the From..To window around its timestamp to the unit's sums
                    // for this ROI.
                    foreach (long timestamp in timeStamps)
                    {
                        stdDevBuffer.Sum(sourceInfo.ID, roiID, sensorData.Entities[roiID], timestamp, Settings.StdDevFrom, Settings.StdDevTo);
                    }

                    // Noise is a standard deviation taken over the unit's whole accumulated
                    // buffer, one value per sensor.
                    var result = new StaStdDev(
                        new Identifier(),
                        sourceInfo.Label + " StaStdDev",
                        spikeDetector.EstimateNoise(stdDevBuffer.Get(sourceInfo.ID), enNoiseMeasure.StandardDeviation, cancellationToken));


                    spikeDetector.EstimateNoise(stdDevBuffer.Get(sourceInfo.ID), enNoiseMeasure.StandardDeviation, cancellationToken);

                    // Locked because several units can finish at once; the entry is assigned
                    // either way, so a later call overwrites an earlier result.
                    lock (StaStdDevs)
                    {
                        if (!StaStdDevs.ContainsKey(sourceInfo.ID))
                        {
                            StaStdDevs.Add(sourceInfo.ID, result);
                        }
                        StaStdDevs[sourceInfo.ID] = result;
                    }

                    // Stop only keeps new units from starting; units already running finish, and
                    // the outer ROI loop goes on.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        loopstate.Stop();
                    }
                });
            }
        }

        /// <summary>
        /// Runs spike detection for every unit key in the averaging buffer and returns the spikes
        /// by unit ID. Cancellation ends the loop early and returns the units finished so far.
        /// Progress is an integer percentage, so after 3 of 8 units 100*3/8 reports 37. With no
        /// keys the loop never runs and the division is never reached.
        /// </summary>
        public Dictionary<int, DataBufferSpike> ExtractSpikes(DataBufferSta dataBufferSta, CancellationToken cancellationToken, IProgress<int> progress = null)
        {
            var dataBufferSpike = new Dictionary<int, DataBufferSpike>();

            int processed = 0;
            int total = dataBufferSta.Keys.Count;

            foreach (var unitID in dataBufferSta.Keys)
            {
                if (cancellationToken.IsCancellationRequested) break;
                if (dataBufferSta.Contains(unitID))
                {
                    dataBufferSpike.Add(unitID, ExtractSpikes(dataBufferSta, dataBufferSta.GetStaUnitInfo(unitID)));
                }
                processed++;

                if (progress != null)
                {
                    progress.Report(100 * processed / total);
                }
            }
            return dataBufferSpike;
        }

        /// <summary>
        /// Runs the single-unit extraction with a temporary detector threshold, then puts the
        /// previous threshold back so later calls use the configured value.
        /// </summary>
        public DataBufferSpike ExtractSpikes(DataBufferSta dataBufferSta, UnitInfo source, double spikeThreshold)
        {
            double tmpThreshold = spikeDetector.Settings.Threshold;

            spikeDetector.Settings.Threshold = spikeThreshold;

            var result = ExtractSpikes(dataBufferSta, source);

            spikeDetector.Settings.Threshold = tmpThreshold;

            return result;
        }

        /// <summary>
        /// Builds a spike buffer for one unit and copies the averaging window and detector
        /// intervals into it. A unit missing from the averaging buffer gets an empty buffer with
        /// only From and To set. A unit without stored deviations gets a buffer with metadata but
        /// no spikes.
        /// </summary>
        private DataBufferSpike ExtractSpikes(DataBufferSta dataBufferSta, UnitInfo source)
        {
            DataBufferSpike dataBuffer = new DataBufferSpike(dataBufferSta.OwnerID, source.Label + " Spikes");

            dataBuffer.From = dataBufferSta.From;
            dataBuffer.To = dataBufferSta.To;

            if (!dataBufferSta.Contains(source.ID)) return dataBuffer;

            dataBuffer.Meta.ID = source.ID;
            dataBuffer.Meta.GroupID = 1;
            dataBuffer.Meta.Label = "Spike";
            dataBuffer.Meta.PreInterval = spikeDetector.Settings.PreDetectionInterval;
            dataBuffer.Meta.PostInterval = spikeDetector.Settings.PostDetectionInterval;
            // Taken from the last CollectStdDevData call; it is zero before any collection.
            dataBuffer.Meta.Tick = this.tick;
            dataBuffer.Meta.Unit = new Unit(enUnit.V, -9);

            // Each sensor's stored deviation is the noise level the detector compares spikes
            // against.
            if (StaStdDevs.ContainsKey(source.ID))
            {
                dataBuffer.Add(spikeDetector.DetectSpikes(dataBufferSta.Get(source.ID), StaStdDevs[source.ID].StdDevs, CancellationToken.None));
            }
            return dataBuffer;

        }

        /// <summary>
        /// For each unit in parallel, places the soma at the unit's sensor, tracks an axon path
        /// from its spikes, smooths it and stores it as one segment with a conduction velocity. A
        /// unit with no usable path still gets a footprint holding only the soma. The adjacency
        /// cache is cleared first so neighbour lists are rebuilt from the current grid.
        /// </summary>
        public Dictionary<int, NeuronFootprint> ExtractNetworkLayout(Dictionary<int, DataBufferSpike> dataBufferSpike, List<UnitInfo> unitInfos, CancellationToken cancellationToken)
        {
            // Every footprint gets axon 1 and segment 1, since these IDs are never advanced.
            int axonID = 1;
            int segmentID = 1;

            ConcurrentDictionary<int, NeuronFootprint> layouts = new ConcurrentDictionary<int, NeuronFootprint>();
            sensorAdjacency.Clear();

            Parallel.ForEach(dataBufferSpike.Keys, (unitID, loopState) =>
            {
                // Stop only keeps further units from starting; this iteration still runs to
                // completion.
                if (cancellationToken.IsCancellationRequested)
                {
                    loopState.Stop();
                }

                // Sensor of the first matching entry in unitInfos; it stays -1 when the unit is
                // not listed.
                int somaID = -1;
                foreach (var unit in unitInfos)
                {
                    if (unit.ID == unitID)
                    {
                        somaID = unit.SensorID;
                        break;
                    }
                }

                var layout = new NeuronFootprint(unitID);
                layout.SomaCenter = new Tuple<double, double>(SettingsCMosMea.GetSensorInfo(somaID).GridX, SettingsCMosMea.GetSensorInfo(somaID).GridY);

                var path = TrackAxon(dataBufferSpike[unitID], somaID);
                if (path.Count > 0)
                {
                    var smoothedPath = SmoothTrack(path);
                    if (smoothedPath.Count > 0)
                    {
                        // Velocity uses latencies at the raw path ends; SmoothTrack keeps these as
                        // its first and last points, so they name the same sensors as the ends of
                        // the smoothed segment.
                        var startSensorID = SettingsCMosMea.GetSensorInfo(path.First().Item1, path.First().Item2).ID;
                        var endSensorID = SettingsCMosMea.GetSensorInfo(path.Last().Item1, path.Last().Item2).ID;
                        var conductionVelocity = GetConductionVelocity(ExtractLatency(dataBufferSpike[unitID], startSensorID), ExtractLatency(dataBufferSpike[unitID], endSensorID), smoothedPath);
                        layout.AddAxonSegment(axonID, segmentID, smoothedPath, conductionVelocity);
                    }
                }

                layouts.TryAdd(unitID, layout);

            });

            // Copied into a plain Dictionary, so callers get a non-concurrent type.
            return layouts.ToDictionary(x => x.Key, x => x.Value);

        }

        /// <summary>
        /// Recomputes the conduction velocity of every stored segment from its smoothed path and
        /// the neuron's spikes. Smoothed end points are cast back to grid coordinates, which works
        /// because SmoothTrack pins both ends to the original integer sensor positions. Every
        /// neuron in the network needs an entry in dataBufferSpike.
        /// </summary>
        public void ExtractNetworkConductionVelocities(Dictionary<int, DataBufferSpike> dataBufferSpike, DataBufferNetwork network)
        {
            foreach (int neuronID in network.Keys)
            {
                foreach (int axonID in network.Get(neuronID).Axons.Keys)
                {
                    foreach (int segmentID in network.Get(neuronID).Axons[axonID].Segments.Keys)
                    {
                        var axonStart = network.Get(neuronID).Axons[axonID].Segments[segmentID].SmoothedPath.First();
                        var axonEnd = network.Get(neuronID).Axons[axonID].Segments[segmentID].SmoothedPath.Last();
                        var startSensorID = SettingsCMosMea.GetSensorInfo((int)axonStart.Item1, (int)axonStart.Item2).ID;
                        var endSensorID = SettingsCMosMea.GetSensorInfo((int)axonEnd.Item1, (int)axonEnd.Item2).ID;

                        network.Get(neuronID).Axons[axonID].Segments[segmentID].ConductionVelocity =
                           GetConductionVelocity(ExtractLatency(dataBufferSpike[neuronID], startSensorID),
                                                    ExtractLatency(dataBufferSpike[neuronID], endSensorID),
                                                    network.Get(neuronID).Axons[axonID].Segments[segmentID].SmoothedPath);


                    }
                }
            }
        }

        /// <summary>
        /// Returns pitch-scaled path length per timestamp unit: a length of 100 with latencies 1000
        /// and 1050 gives 100 / 50 = 2. A zero or negative latency difference, or an empty path,
        /// returns 0 rather than a negative or infinite value.
        /// </summary>
        public double GetConductionVelocity(long startTimeStamp, long endTimeStamp, List<Tuple<double, double>> path)
        {
            double result = 0;
            long deltaT = endTimeStamp - startTimeStamp;
            if (deltaT > 0 && path.Count > 0)
            {
                result = GetAxonLength(path) / deltaT;
            }
            return result;
        }

        /// <summary>
        /// Sums the Euclidean step lengths in grid units and scales by the sensor pitch; for
        /// (1,1),(2,1),(3,2) that is 1 + √2 ≈ 2.414 times the pitch. Fewer than two points give 0.
        /// </summary>
        internal double GetAxonLength(List<Tuple<double, double>> path)
        {
            double result = 0.0;
            for (int i = 1; i < path.Count; i++)
            {
                result += Math.Sqrt(Math.Pow(path[i - 1].Item1 - path[i].Item1, 2) + Math.Pow(path[i - 1].Item2 - path[i].Item2, 2));
            }
            return result * SettingsCMosMea.SensorGridPitch;
        }

        /// <summary>
        /// Returns the grid coordinates of the shortest path from soma to endpoint. The list is
        /// empty when no endpoint qualifies or when the path has no more sensors than
        /// MinAxonLength.
        /// </summary>
        internal List<Tuple<int, int>> TrackAxon(DataBufferSpike spikes, int soma)
        {
            var grid = new List<Tuple<int, int>>();

            var latencies = ExtractLatencies(spikes);

            // The endpoint is the latest-firing sensor that enough neighbours with similar latency
            // support.
            SensorID endpoint = FindEndPoint(latencies, SensorID.FromID(soma));

            // The sentinel returned by FindEndPoint has Index int.MinValue.
            if (endpoint.Index != int.MinValue)
            {

                var scores = ComputeSensorScores(latencies);

                // Edge weights are absolute score differences, so steps inside a uniformly scored
                // active region cost little, while stepping into or out of it costs more.
                var edges = ExtractEdges(scores);

                var result = Branelor.MathTools.Dijkstra.FindShortestPath(edges, soma, endpoint.ID, false);
                
                // Count is the number of sensor IDs returned; with MinAxonLength 10, at least 11
                // are needed.
                if (result.Count > Settings.MinAxonLength)
                {
                    foreach (var id in result)
                    {
                        int x = SettingsCMosMea.GetSensorInfo(id).GridX;
                        int y = SettingsCMosMea.GetSensorInfo(id).GridY;
                        grid.Add(new Tuple<int, int>(x, y));
                    }
                }
            }

            return grid;

        }

        /// <summary>
        /// Smooths X and Y separately with a Savitzky-Golay filter of the configured order and
        /// frame length. Tracks shorter than the frame length are returned unsmoothed, converted to
        /// doubles.
        /// </summary>
        internal List<Tuple<double, double>> SmoothTrack(List<Tuple<int, int>> track)
        {
            if (track.Count < Settings.SmoothingFilterFrameLength)
            {
                return track.Select(p => new Tuple<double, double>(p.Item1, p.Item2)).ToList();
            }

            var filter = new Branelor.MathTools.SignalProcessing.SavitzkyGolayFilter(Settings.SmoothingFilterOrder, Settings.SmoothingFilterFrameLength);

            var vecX = DenseVector.OfEnumerable(track.Select(x => (double)x.Item1));
            var vecY = DenseVector.OfEnumerable(track.Select(x => (double)x.Item2));
            var resultX = filter.Filter(vecX);
            var resultY = filter.Filter(vecY);

            // First and last points are reset to the original sensor positions, so the path still
            // starts at the soma and ends at the endpoint. ExtractNetworkConductionVelocities
            // relies on these integer ends to look up sensors.
            resultX[0] = track[0].Item1;
            resultY[0] = track[0].Item2;

            resultX[resultX.Count - 1] = track[track.Count - 1].Item1;
            resultY[resultX.Count - 1] = track[track.Count - 1].Item2;

            // Pairs the filtered X and Y values into points in track order.
            return resultX.Zip(resultY, (x, y) => new Tuple<double, double>(x, y)).ToList();
        }

        /// <summary>
        /// Builds one latency per sensor index (ID - 1) over the whole frame; NaN marks sensors
        /// with no spike entry, which later steps skip. Sensor IDs must lie in 1..Width*Height.
        /// </summary>
        private double[] ExtractLatencies(DataBufferSpike spikes)
        {
            double[] latencies = new double[SettingsCMosMea.SensorFrame.Width * SettingsCMosMea.SensorFrame.Height];

            for (int i = 0; i < latencies.Length; i++)
            {
                latencies[i] = double.NaN;
            }

            foreach (var sensorID in spikes.Keys)
            {
                latencies[sensorID - 1] = ExtractLatency(spikes, sensorID);
            }

            return latencies;
        }

        /// <summary>
        /// Picks the timestamp of the unit's spike at this sensor. With one spike that spike is
        /// used; with several, it is the first spike whose waveform holds the largest sample among
        /// all of them. No spikes gives 0, which later steps treat as a real latency.
        /// </summary>
        public long ExtractLatency(DataBufferSpike spikes, int sensorID)
        {
            long latency = 0;
            var result = spikes.Get(sensorID);
            if(result.Count == 1)
            {
                latency = result[0].TimeStamp;
            }else if(result.Count > 1)
            {
                var maxAmplitude = result.Max(x => x.Waveform.Max());
                latency = result.First(x => x.Waveform.Contains(maxAmplitude)).TimeStamp;
            }
            return latency;
        }

        /// <summary>
        /// Gives each sensor whose latency lies strictly inside (LatencyRangeFrom, LatencyRangeTo)
        /// a score of 1.0 when Gaussian smoothing is on, else 0.1, and leaves all others at 0.
        /// Smoothing then spreads these marks onto neighbouring sensors. The data is indexed like
        /// the latencies.
        /// </summary>
        private double[] ComputeSensorScores(double[] latencies)
        {
            Debug.Assert(latencies != null);

            DataBlock<double> scores = new DataBlock<double>(new int[] { 1, SettingsCMosMea.SensorFrame.Width, SettingsCMosMea.SensorFrame.Height }, new DataBlockMeta());

            for (int i = 0; i < latencies.Length; i++)
            {
                if (!double.IsNaN(latencies[i]) && latencies[i] > Settings.LatencyRangeFrom && latencies[i] < Settings.LatencyRangeTo)
                {
                    scores.Data[i] = ((Settings.ApplyGaussianFilter) ? 1.0 : 0.1);
                }
            }

            if (Settings.ApplyGaussianFilter)
            {
                new Gaussian(Settings.GaussianKernelSigma).Apply(scores);
            }

            return scores.Data;
            
        }

        /// <summary>
        /// Builds an adjacency list for every known sensor with its neighbours and edge costs. The
        /// cost is the absolute score difference, except between two effectively zero-scored
        /// sensors, where it is the geometric step length. Without smoothing, two active sensors
        /// (0.1 and 0.1) cost 0, active to inactive costs 0.1, and inactive to inactive costs 1.0
        /// straight or about 1.414 diagonally.
        /// </summary>
        private Dictionary<int, List<Tuple<int, double>>> ExtractEdges(double[] scores)
        {
            var edges = new Dictionary<int, List<Tuple<int, double>>>();

            foreach (var id in SettingsCMosMea.SensorSiteInfos.Keys)
            {
                SensorID sensorID = SensorID.FromID(id);
                int x = SettingsCMosMea.GetSensorInfo(sensorID.ID).GridX;
                int y = SettingsCMosMea.GetSensorInfo(sensorID.ID).GridY;
                var adjacentSensors = GetAdjacentSensors(sensorID);
                edges.Add(sensorID.ID, new List<Tuple<int, double>>());
                foreach (var adjacentSensor in adjacentSensors)
                {
                    double distance = Math.Abs(scores[sensorID.Index] - scores[adjacentSensor.Index]);
                    if (Math.Abs(scores[sensorID.Index]) < outsideScoreThreshold && Math.Abs(scores[adjacentSensor.Index]) < outsideScoreThreshold)
                    {
                        int adjacentXPos = SettingsCMosMea.GetSensorInfo(adjacentSensor.ID).GridX;
                        int adjacentYPos = SettingsCMosMea.GetSensorInfo(adjacentSensor.ID).GridY;
                        // Sharing a row or column makes this a straight step; otherwise it is
                        // diagonal.
                        if (x == adjacentXPos || y == adjacentYPos)
                        {
                            distance = OutsideScore;
                        }
                        else
                        {
                            distance = OutsideScore * Math.Sqrt(2);
                        }
                    }
                    edges[sensorID.ID].Add(new Tuple<int, double>(adjacentSensor.ID, distance));
                }
            }

            return edges;

        }

        /// <summary>
        /// Returns the up to eight neighbours in the 3×3 block around the sensor, clipped to the
        /// 1-based grid, so a corner sensor has 3, an edge sensor 5 and an interior sensor 8. Lists
        /// are cached per sensor in the static dictionary.
        /// </summary>
        private List<SensorID> GetAdjacentSensors(SensorID sensor)
        {
            if (!sensorAdjacency.ContainsKey(sensor))
            {
                List<SensorID> sensors = new List<SensorID>();

                int x = SettingsCMosMea.GetSensorInfo(sensor.ID).GridX;
                int y = SettingsCMosMea.GetSensorInfo(sensor.ID).GridY;

                for (int i = Math.Max(1, x - 1); i <= Math.Min(SettingsCMosMea.SensorFrame.Width, x + 1); i++)
                {
                    for (int j = Math.Max(1, y - 1); j <= Math.Min(SettingsCMosMea.SensorFrame.Height, y + 1); j++)
                    {
                        // Skips the sensor itself.
                        if (i == x && j == y) continue;
                        sensors.Add(SensorID.FromID(SettingsCMosMea.GetSensorInfo(i, j).ID));
                    }
                }

                sensorAdjacency.TryAdd(sensor, sensors);
            }

            return sensorAdjacency[sensor];
        }

        /// <summary>
        /// Scans every sensor that has a latency and keeps those with the highest latency that also
        /// have at least MinEndpointNeighbors neighbours within 40 of their own latency. Among
        /// several candidates it returns the one farthest from the soma, the first one on ties.
        /// With none it returns the FromIndex(int.MinValue) sentinel.
        /// </summary>
        private SensorID FindEndPoint(double[] latencies, SensorID soma)
        {
            var candidates = new List<SensorID>();

            // Starting at 0 means a sensor with negative latency never becomes a candidate.
            double candidateLatency = 0;

            for (int i = 0; i < latencies.Length; i++)
            {
                if (double.IsNaN(latencies[i])) continue;

                // Only sensors at or above the best latency so far are checked; after a candidate
                // at 120, a sensor at 90 is skipped without counting its neighbours.
                if (latencies[i] >= candidateLatency)
                {
                    var latency = latencies[i];
                    var adjacentSensors = GetAdjacentSensors(SensorID.FromIndex(i));
                    int numSuitableNeighbors = 0;

                    foreach (var x in adjacentSensors)
                    {
                        if (!double.IsNaN(latencies[x.Index]) && (Math.Abs(latency - latencies[x.Index]) < validEndpointLatencyDifference))
                        {
                            numSuitableNeighbors++;
                        }
                    }

                    if (numSuitableNeighbors >= Settings.MinEndpointNeighbors)
                    {
                        // A strictly later latency discards the earlier candidates, while an equal
                        // one joins them.
                        if (latencies[i] > candidateLatency)
                        {
                            candidateLatency = latencies[i];
                            candidates.Clear();
                        }

                        candidates.Add(SensorID.FromIndex(i));
                    }
                }
            }

            if (candidates.Count == 0)
            {
                return SensorID.FromIndex(int.MinValue);
            }
            if (candidates.Count == 1)
            {
                return candidates[0];
            }

            // Starts below any real distance, so the first candidate is always taken.
            double distance = double.MinValue;
            SensorID nearest = SensorID.FromIndex(int.MinValue);

            foreach (var candidate in candidates)
            {
                double currentDistance = GetDistance(soma, candidate);

                if (currentDistance > distance)
                {
                    distance = currentDistance;
                    nearest = candidate;
                }
            }

            return nearest;

        }

        /// <summary>
        /// Euclidean distance between the X and Y values of two sensors' infos, which are separate
        /// from the GridX and GridY used elsewhere.
        /// </summary>
        private double GetDistance(SensorID sensor1, SensorID sensor2)
        {
            int x1 = SettingsCMosMea.GetSensorInfo(sensor1.ID).X;
            int y1 = SettingsCMosMea.GetSensorInfo(sensor1.ID).Y;
            int x2 = SettingsCMosMea.GetSensorInfo(sensor2.ID).X;
            int y2 = SettingsCMosMea.GetSensorInfo(sensor2.ID).Y;
            return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
        }

        #endregion

        #region Static fields
        /// <summary>
        /// Neighbour lists keyed by SensorID; the struct compares by its ID, so equal IDs share one
        /// entry. Being static, the cache is shared by all analyzers and cleared by
        /// ExtractNetworkLayout.
        /// </summary>
        static ConcurrentDictionary<SensorID, List<SensorID>> sensorAdjacency = new ConcurrentDictionary<SensorID, List<SensorID>>();
        #endregion
    }
}
