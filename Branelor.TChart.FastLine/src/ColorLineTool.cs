using Branelor.DataStream;
using Steema.TeeChart.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management.Instrumentation;
using System.Threading;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// The color line tool to add a marker line witch can have a label.
    /// </summary>
    public class ColorLineTool
    {
        #region Public Events

        /// <summary>
        /// Raised when the line position is changed by dragging.
        /// </summary>
        public event Action<LinePositionEventArgs> EvtLineDragged;
        #endregion

        #region Public Types

        /// <summary>
        /// The line event with args.
        /// </summary>
        public class LinePositionEventArgs : EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="LinePositionEventArgs"/> class.
            /// </summary>
            /// <param name="id">The id of the line moved.</param>
            /// <param name="position">The new position in the signal axis unit.</param>
            /// <param name="finished">True if the movement was finished, otherwise false.</param>
            public LinePositionEventArgs(int id, long position, bool finished)
            {
                ID = id;
                Position = position;
                Finished = finished;
            }

            /// <summary>
            /// Gets the id of colorLine.
            /// </summary>
            public int ID { get; private set; }

            /// <summary>
            /// Gets the new position in signal unit.
            /// </summary>
            public long Position { get; private set; }

            /// <summary>
            /// Gets a value indicating whether the line is dragged and set at the new position.
            /// </summary>
            public bool Finished { get; private set; }
        }

        /// <summary>
        /// The orientation of the line.
        /// </summary>
        public enum enLineOrientation
        {
            /// <summary>
            /// The line is horizontal.
            /// </summary>
            Horizontal,

            /// <summary>
            /// The line is vertical.
            /// </summary>
            Vertical
        }
        #endregion

        #region Private Types

        /// <summary>
        /// Derives from <see cref="ColorLine"/> to add a id.
        /// </summary>
        private class ColorLineWithID : ColorLine
        {
            public int ID { get; }

            public ColorLineWithID(int id, Steema.TeeChart.Chart c)
                : base(c)
            {
                this.ID = id;
            }
        }

        private class LineWithAnnotation
        {
            public LineWithAnnotation(ColorLineWithID line, Annotation annotation, enLineOrientation orientation, string label)
            {
                this.Line = line;
                this.Annotation = annotation;
                this.Orientation = orientation;
                this.Label = label;
            }

            public ColorLineWithID Line { get; private set; }

            public Annotation Annotation { get; private set; }

            public enLineOrientation Orientation { get; private set; }

            public string Label { get; private set; }
        }

        #endregion

        #region Private Fields

        private readonly FastLine fastLine;
        private readonly object lineAccess = new object();
        private readonly Dictionary<int, LineWithAnnotation> lines = new Dictionary<int, LineWithAnnotation>();
        private readonly Mutex paintRemoveMutex;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorLineTool"/> class.
        /// </summary>
        /// <param name="fast">The reference to the <see cref="FastLine"/> instance.</param>
        /// <param name="paintMutex">The mutex to wait for before removing the line.</param>
        public ColorLineTool(FastLine fast, Mutex paintMutex)
        {
            fastLine = fast;
            paintRemoveMutex = paintMutex;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds a line to chart.
        /// </summary>
        /// <param name="id">The ID of the line.</param>
        /// <param name="orientation">The orientation of the line.</param>
        /// <param name="color">The color.</param>
        /// <param name="label">The label of the line.</param>
        public void AddLine(int id, enLineOrientation orientation, Color color, string label)
        {
            paintRemoveMutex.WaitOne();
            lock (lineAccess)
            {
                if (!lines.ContainsKey(id))
                {
                    ColorLineWithID line = new ColorLineWithID(id, fastLine.tChart.Chart);
                    line.AllowDrag = true;
                    line.DrawBehind = true;
                    line.NoLimitDrag = false;
                    line.Axis = orientation == enLineOrientation.Horizontal ? fastLine.tChart.Axes.Left : fastLine.tChart.Axes.Bottom;
                    line.Pen.Color = color;
                    line.Pen.Width = 2;
                    line.Value = line.Axis.Minimum + (line.Axis.Maximum - line.Axis.Minimum) / 2;
                    line.DragLine += OnDragLine;
                    line.EndDragLine += OnEndDragLine;
                    var lineAnnotation = new Annotation(fastLine.tChart.Chart);
                    lineAnnotation.Active = false;
                    lineAnnotation.Text = label;
                    lineAnnotation.Shape.Shadow.Visible = false;

                    LineWithAnnotation lwa = new LineWithAnnotation(line, lineAnnotation, orientation, label);
                    lines.Add(id, lwa);
                }
            }
            paintRemoveMutex.ReleaseMutex();
        }

        private void OnEndDragLine(object sender)
        {
            ColorLineWithID line = (ColorLineWithID)sender;
            long position;
            lock (lineAccess)
            {
                LineWithAnnotation lwa;
                if (!lines.TryGetValue(line.ID, out lwa) || lwa.Line != line)
                {
                    return;
                }
                lwa.Annotation.Active = false;
                position = GetLinePosition(line.ID);
            }
            EvtLineDragged?.Invoke(new LinePositionEventArgs(line.ID, position, true));
        }

        private void OnDragLine(object sender, EventArgs eventArgs)
        {
            ColorLineWithID line = (ColorLineWithID)sender;
            long position;
            lock (lineAccess)
            {
                LineWithAnnotation lwa;
                if (!lines.TryGetValue(line.ID, out lwa) || lwa.Line != line)
                {
                    return;
                }
                PositionAnnotation(line.ID);
                lwa.Annotation.Active = true;
                position = GetLinePosition(line.ID);
            }
            EvtLineDragged?.Invoke(new LinePositionEventArgs(line.ID, position, false));
        }

        /// <summary>
        /// Removes all lines from the chart.
        /// </summary>
        public void RemoveLines()
        {
            foreach (int id in GetLineIDs())
            {
                RemoveLine(id);
            }
        }

        /// <summary>
        /// Removes a line from chart.
        /// </summary>
        /// <param name="id">The ID of the line to remove.</param>
        public void RemoveLine(int id)
        {
            paintRemoveMutex.WaitOne();
            lock (lineAccess)
            {
                if (lines.ContainsKey(id))
                {
                    lines[id].Line.Active = false;
                    lines[id].Annotation.Active = false;
                    lines[id].Line.DragLine -= OnDragLine;
                    lines[id].Line.EndDragLine -= OnEndDragLine;
                    fastLine.tChart.Tools.Remove(lines[id].Line);
                    fastLine.tChart.Tools.Remove(lines[id].Annotation);
                    lines.Remove(id);
                }
            }
            paintRemoveMutex.ReleaseMutex();
        }

        /// <summary>
        /// Sets the line visible or hide it.
        /// </summary>
        /// <param name="id">The ID of the line.</param>
        /// <param name="visible">Is the line visible?</param>
        public void SetLineVisible(int id, bool visible)
        {
            lock (lineAccess)
            {
                if (lines.ContainsKey(id))
                {
                    lines[id].Line.Active = visible;
                    if (lines[id].Annotation.Active == true && visible == false)
                    {
                        lines[id].Annotation.Active = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the line position.
        /// </summary>
        /// <param name="id">The ID of the line.</param>
        /// <param name="position">The new position.</param>
        public void SetLinePosition(int id, long position)
        {
            lock (lineAccess)
            {
                if (lines.ContainsKey(id))
                {
                    if (lines[id].Orientation == enLineOrientation.Horizontal)
                    {
                        lines[id].Line.Value = position * fastLine.Settings.YAxisUnitFactor;
                    }
                    else
                    {
                        lines[id].Line.Value = position * fastLine.Settings.XAxisUnitFactor;
                    }
                    PositionAnnotation(id);
                }
            }
        }

        /// <summary>
        /// Gets the position of a line.
        /// </summary>
        /// <param name="id">The ID of the line.</param>
        /// <returns>The position in signal unit.</returns>
        public long GetLinePosition(int id)
        {
            lock (lineAccess)
            {
                if (lines.ContainsKey(id))
                {
                    double value = lines[id].Line.Value;
                    if (lines[id].Orientation == enLineOrientation.Horizontal)
                    {
                        return (long)(value / fastLine.Settings.YAxisUnitFactor);
                    }
                    else
                    {
                        return (long)(value / fastLine.Settings.XAxisUnitFactor);
                    }
                }
            }
            throw new InstanceNotFoundException("Color line with id " + id.ToString() + " not found!");
        }

        private void PositionAnnotation(int id)
        {
            if (lines.ContainsKey(id))
            {
                var ann = lines[id];
                if (ann.Orientation == enLineOrientation.Horizontal)
                {
                    var val = ann.Line.Value;
                    var pos = fastLine.tChart.Axes.Left.CalcYPosValue(val);
                    ann.Annotation.Top = pos - ann.Annotation.Height;
                    ann.Annotation.Left = fastLine.tChart.Axes.Bottom.IStartPos;
                    ann.Annotation.Text = ann.Label + ": " + val.ToString("0.00") + " " + fastLine.Settings.LabelYAxesUnit;
                }
                else
                {
                    var val = ann.Line.Value;
                    var pos = fastLine.tChart.Axes.Bottom.CalcXPosValue(val);
                    ann.Annotation.Top = fastLine.tChart.Axes.Left.IStartPos;
                    ann.Annotation.Left = pos;
                    ann.Annotation.Text = ann.Label + ": " + val.ToString("0.00") + " s";
                }
            }
        }
        #endregion

        internal void ScaleUp()
        {
            lock (lineAccess)
            {
                foreach (var line in lines.Values)
                {
                    if (line.Orientation == enLineOrientation.Horizontal)
                    {
                        line.Line.Value *= 1000d;
                    }
                }
            }
        }

        internal void ScaleDown()
        {
            lock (lineAccess)
            {
                foreach (var line in lines.Values)
                {
                    if (line.Orientation == enLineOrientation.Horizontal)
                    {
                        line.Line.Value /= 1000d;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the movable of a line.
        /// </summary>
        /// <param name="id">The ID of the line.</param>
        /// <param name="movable">Enable movement.</param>
        public void SetMovable(int id, bool movable)
        {
            lock (lineAccess)
            {
                if (lines.ContainsKey(id))
                {
                    lines[id].Line.AllowDrag = movable;
                }
            }
        }

        /// <summary>
        /// Sets the color of a line.
        /// </summary>
        /// <param name="id">The ID of the line.</param>
        /// <param name="color">The new color.</param>
        public void SetColor(int id, Color color)
        {
            lock (lineAccess)
            {
                if (lines.ContainsKey(id))
                {
                    lines[id].Line.Pen.Color = color;
                }
            }
        }

        /// <summary>
        /// Sets the transparency of a line.
        /// </summary>
        /// <param name="id">The ID of the line.</param>
        /// <param name="transparency">The new transparency.</param>
        public void SetTransparency(int id, int transparency)
        {
            lock (lineAccess)
            {
                if (lines.ContainsKey(id))
                {
                    transparency = Math.Max(0, transparency);
                    transparency = Math.Min(100, transparency);
                    lines[id].Line.Pen.Transparency = transparency;
                }
            }
        }

        public IEnumerable<int> GetLineIDs()
        {
            List<int> ids;
            lock (lineAccess)
            {
                ids = lines.Keys.ToList();
            }
            return ids;
        }

    }
}
