using System.Collections.Generic;
using System.Drawing;
using System.Threading;

using Steema.TeeChart.Styles;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// Marker tool: every marker entity is a points series of the chart, and every marker a point at
    /// an event time stamp. A marker sits at its entity's vertical position and is scaled together
    /// with the traces when the y unit changes.
    /// </summary>
    public class MarkerTool
    {
        /// <summary>
        /// Shape of the markers of an entity.
        /// </summary>
        public enum enPointerStyle
        {
            Diamond,
            Circle,
        }

        /// <summary>
        /// Vertical position of the markers of an entity.
        /// </summary>
        public enum enMarkerPos
        {
            Center,     // middle of the y axis
        }

        private FastLine control;
        private Colors automaticColors;
        private Mutex paintRemoveMutex;
        private Dictionary<int, Points> markers = new Dictionary<int, Points>();
        private Dictionary<int, enMarkerPos> positions = new Dictionary<int, enMarkerPos>();

        public MarkerTool(FastLine fast, Colors colors, Mutex paintMutex)
        {
            control = fast;
            automaticColors = colors;
            paintRemoveMutex = paintMutex;
        }

        /// <summary>
        /// Adds a marker entity with the next automatic color. Its markers are drawn across the whole
        /// chart, so the traces it belongs to do not change where they are drawn.
        /// </summary>
        /// <param name="markerID">ID of the marker entity.</param>
        /// <param name="traceIDs">Traces the markers belong to.</param>
        public void AddNewMarkerEntity(int markerID, List<int> traceIDs)
        {
            paintRemoveMutex.WaitOne();
            if (!markers.ContainsKey(markerID))
            {
                Points points = new Points();
                points.Title = markerID.ToString();
                points.Color = automaticColors.GetNextColor();
                points.Pointer.Pen.Visible = false;
                markers.Add(markerID, points);
                positions.Add(markerID, enMarkerPos.Center);
                control.tChart.Series.Add(points);
            }
            paintRemoveMutex.ReleaseMutex();
        }

        public void SetMarkerEntityColor(int markerID, Color color)
        {
            if (markers.ContainsKey(markerID))
            {
                automaticColors.ResetUsedColor(markers[markerID].Color);
                markers[markerID].Color = color;
            }
        }

        public void SetMarkerEntityPointer(int markerID, enPointerStyle style, Size size)
        {
            if (markers.ContainsKey(markerID))
            {
                markers[markerID].Pointer.Style = style == enPointerStyle.Circle ? PointerStyles.Circle : PointerStyles.Diamond;
                markers[markerID].Pointer.HorizSize = size.Width;
                markers[markerID].Pointer.VertSize = size.Height;
            }
        }

        public void SetMarkerEntityPosition(int markerID, enMarkerPos position)
        {
            if (markers.ContainsKey(markerID))
            {
                positions[markerID] = position;
                HandleRasterTraceAddOrRemove();
            }
        }

        /// <summary>
        /// Adds a marker at the time stamp (raw time, like the traces' data). While the x axis follows
        /// the data, markers older than the span are dropped.
        /// </summary>
        public void AddMarker(int markerID, long timeStamp)
        {
            if (!markers.ContainsKey(markerID))
            {
                return;
            }
            paintRemoveMutex.WaitOne();
            Points points = markers[markerID];
            double x = timeStamp * control.Settings.XAxisUnitFactor;
            points.Add(x, PositionValue(positions[markerID]));
            if (control.Settings.UpdateXAxes)
            {
                double oldest = x - control.Settings.XAxesSpan * control.Settings.XAxisUnitFactor;
                int count = 0;
                while (count < points.XValues.Count && points.XValues[count] < oldest)
                {
                    count++;
                }
                if (count > 0)
                {
                    points.Delete(0, count);
                }
            }
            paintRemoveMutex.ReleaseMutex();
        }

        /// <summary>
        /// Removes all markers and keeps the marker entities.
        /// </summary>
        public void ClearMarkers()
        {
            paintRemoveMutex.WaitOne();
            foreach (Points points in markers.Values)
            {
                points.Clear();
            }
            paintRemoveMutex.ReleaseMutex();
        }

        /// <summary>
        /// Removes all marker entities with their markers.
        /// </summary>
        public void RemoveMarkerEntities()
        {
            paintRemoveMutex.WaitOne();
            foreach (Points points in markers.Values)
            {
                automaticColors.ResetUsedColor(points.Color);
                control.tChart.Series.Remove(points);
            }
            markers.Clear();
            positions.Clear();
            paintRemoveMutex.ReleaseMutex();
        }

        internal bool ContainsKey(int key)
        {
            return markers.ContainsKey(key);
        }

        internal int Count()
        {
            return markers.Count;
        }

        internal void ScaleUp()
        {
            paintRemoveMutex.WaitOne();
            foreach (Points points in markers.Values)
            {
                for (int i = 0; i < points.YValues.Count; i++)
                {
                    points.YValues[i] = points.YValues[i] * 1000;
                }
            }
            paintRemoveMutex.ReleaseMutex();
        }

        internal void ScaleDown()
        {
            paintRemoveMutex.WaitOne();
            foreach (Points points in markers.Values)
            {
                for (int i = 0; i < points.YValues.Count; i++)
                {
                    points.YValues[i] = points.YValues[i] / 1000;
                }
            }
            paintRemoveMutex.ReleaseMutex();
        }

        /// <summary>
        /// The y range changes when raster traces come or go, so the markers are moved to their
        /// entity's position in the new range.
        /// </summary>
        internal void HandleRasterTraceAddOrRemove()
        {
            paintRemoveMutex.WaitOne();
            foreach (int markerID in markers.Keys)
            {
                double y = PositionValue(positions[markerID]);
                for (int i = 0; i < markers[markerID].YValues.Count; i++)
                {
                    markers[markerID].YValues[i] = y;
                }
            }
            paintRemoveMutex.ReleaseMutex();
            control.tChart.Invalidate();
        }

        private double PositionValue(enMarkerPos position)
        {
            // Center is the only position: the middle of the y axis.
            return (control.tChart.Axes.Left.Minimum + control.tChart.Axes.Left.Maximum) / 2;
        }
    }
}
