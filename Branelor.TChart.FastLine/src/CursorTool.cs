using Branelor.DataStream;
using Steema.TeeChart.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// The cursor tool to display marker cursors.
    /// </summary>
    public class CursorTool
    {
        #region Public Types
        /// <summary>
        /// Define the visibility and positioning of cursors.
        /// </summary>
        public enum enCursorStyle
        {
            /// <summary>
            /// The cursor is only visible on the x axis.
            /// </summary>
            Vertical,

            /// <summary>
            /// The cursor is only visible on the y axis.
            /// </summary>
            Horizontal,

            /// <summary>
            /// The cursors are visible at x and y axes with the crossline.
            /// </summary>
            Crossline
        }

        /// <summary>
        /// The cursor event with args.
        /// </summary>
        public class CursorEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the id of the cursor.
            /// </summary>
            public int ID { get; private set; }

            /// <summary>
            /// Gets the <see cref="CursorTool.enCursorStyle"/>.
            /// </summary>
            public enCursorStyle Style { get; private set; }

            /// <summary>
            /// Gets the x value of the cursor.
            /// </summary>
            public long XValue { get; private set; }

            /// <summary>
            /// Gets the <see cref="Unit"/> of the x value.
            /// </summary>
            public Unit XUnit { get; private set; }

            /// <summary>
            /// Gets the y value of the cursor.
            /// </summary>
            public long YValue { get; private set; }

            /// <summary>
            /// Gets the <see cref="Unit"/> of the y value.
            /// </summary>
            public Unit YUnit { get; private set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="CursorEventArgs"/> class.
            /// </summary>
            /// <param name="id">The id.</param>
            /// <param name="style">The <see cref="CursorTool.enCursorStyle"/>.</param>
            /// <param name="xValue">The x value.</param>
            /// <param name="xUnit">The x <see cref="Unit"/>.</param>
            /// <param name="yValue">The y value.</param>
            /// <param name="yUnit">The y <see cref="Unit"/>.</param>
            public CursorEventArgs(int id, enCursorStyle style, long xValue, Unit xUnit, long yValue, Unit yUnit)
            {
                ID = id;
                Style = style;
                XValue = xValue;
                XUnit = xUnit;
                YValue = yValue;
                YUnit = yUnit;
            }
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Raised when the cursor is changed by dragging.
        /// </summary>
        public event Action<CursorEventArgs> EvtCursorChanged;

        #endregion

        #region Private Fields

        private FastLine fastLine;
        bool notify = true;

        private Dictionary<int, Steema.TeeChart.Tools.CursorTool> cursors = new Dictionary<int, Steema.TeeChart.Tools.CursorTool>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CursorTool"/> class.
        /// </summary>
        /// <param name="fast">Reference to the parent <see cref="FastLine"/> tool.</param>
        public CursorTool(FastLine fast)
        {
            fastLine = fast;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a cursor to the tChart.
        /// </summary>
        /// <param name="id">The ID of the cursor.</param>
        /// <param name="style">The <see cref="enCursorStyle"/> of the cursor.</param>
        /// <param name="dashStyle">The <see cref="DashStyle"/> of the cursor.</param>
        public void AddCursor(int id, enCursorStyle style, DashStyle dashStyle)
        {
            Steema.TeeChart.Tools.CursorTool cursor = new Steema.TeeChart.Tools.CursorTool();
            cursor.Tag = id;
            cursor.Active = true;

            switch (style)
            {
                case enCursorStyle.Vertical:
                    cursor.Style = Steema.TeeChart.Tools.CursorToolStyles.Vertical;
                    break;
                case enCursorStyle.Horizontal:
                    cursor.Style = Steema.TeeChart.Tools.CursorToolStyles.Horizontal;
                    break;
                case enCursorStyle.Crossline:
                    cursor.Style = Steema.TeeChart.Tools.CursorToolStyles.Both;
                    break;
            }

            cursor.Change += OnCursorChange;
            cursor.Pen.Color = Color.Black;
            cursor.Pen.Style = dashStyle;
            cursor.Pen.Width = 2;
            cursors.Add(id, cursor);
            fastLine.tChart.Tools.Add(cursor);
        }

        /// <summary>
        /// Sets the visibility all cursors.
        /// </summary>
        /// <param name="visible">The visibility.</param>
        public void SetCursorVisible(bool visible)
        {
            foreach (int key in cursors.Keys)
            {
                cursors[key].Active = visible;
            }
        }

        /// <summary>
        /// Sets the visibility of a cursor.
        /// </summary>
        /// <param name="id">The cursor id.</param>
        /// <param name="visible">The visibility.</param>
        public void SetCursorVisible(int id, bool visible)
        {
            if (cursors.ContainsKey(id))
            {
                cursors[id].Active = visible;
            }
        }

        /// <summary>
        /// Sets the color of a cursor.
        /// </summary>
        /// <param name="id">The cursor id.</param>
        /// <param name="color">The new color.</param>
        public void SetCursorColor(int id, Color color)
        {
            if (cursors.ContainsKey(id))
            {
                cursors[id].Pen.Color = color;
            }
        }

        /// <summary>
        /// Sets the x-axis value of a cursor.
        /// </summary>
        /// <param name="id">The cursor id.</param>
        /// <param name="value">The new value.</param>
        public void SetCursorX(int id, long value)
        {
            if (cursors.ContainsKey(id))
            {
                notify = false;
                cursors[id].XValue = value * fastLine.Settings.XAxisUnitFactor;
                notify = true;
            }
        }

        /// <summary>
        /// Sets the y-axis value of a cursor.
        /// </summary>
        /// <param name="id">The cursor id.</param>
        /// <param name="value">The new value.</param>
        public void SetCursorY(int id, long value)
        {
            if (cursors.ContainsKey(id))
            {
                notify = false;
                cursors[id].YValue = value * fastLine.Settings.YAxisUnitFactor;
                notify = true;
            }
        }

        /// <summary>
        /// Removes a cursor from chart.
        /// </summary>
        /// <param name="id">The cursor id to remove.</param>
        public void RemoveCursor(int id)
        {
            if (cursors.ContainsKey(id))
            {
                fastLine.tChart.Tools.Remove(cursors[id]);
                cursors.Remove(id);
            }
        }
        #endregion

        #region Private Methods
        private void OnCursorChange(object sender, Steema.TeeChart.Tools.CursorChangeEventArgs e)
        {
            if (notify)
            {
                int id = (int)((Steema.TeeChart.Tools.CursorTool)sender).Tag;
                long xValue = (long)(((long)(e.XValue / fastLine.Settings.XAxisUnitFactor / fastLine.Settings.Tick)) * fastLine.Settings.Tick);
                long yValue = (long)(e.YValue / fastLine.Settings.YAxisUnitFactor);
                Steema.TeeChart.Tools.CursorToolStyles enStyle = ((Steema.TeeChart.Tools.CursorTool)sender).Style;

                if (enStyle == Steema.TeeChart.Tools.CursorToolStyles.Vertical)
                {
                    enCursorStyle style = enCursorStyle.Vertical;
                    EvtCursorChanged?.Invoke(new CursorEventArgs(id, style, xValue, fastLine.Settings.SignalTimeUnit, 0, new Unit(default(enUnit), 0)));
                }
                else if (enStyle == Steema.TeeChart.Tools.CursorToolStyles.Horizontal)
                {
                    enCursorStyle style = enCursorStyle.Horizontal;
                    EvtCursorChanged?.Invoke(new CursorEventArgs(id, style, 0, new Unit(default(enUnit), 0), yValue, fastLine.Settings.SignalUnit));
                }
                else if (enStyle == Steema.TeeChart.Tools.CursorToolStyles.Both)
                {
                    enCursorStyle style = enCursorStyle.Crossline;
                    EvtCursorChanged?.Invoke(new CursorEventArgs(id, style, xValue, fastLine.Settings.SignalTimeUnit, yValue, fastLine.Settings.SignalUnit));
                }
            }
        }
        #endregion
    }
}
