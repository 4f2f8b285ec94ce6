using System;
using System.Collections.Generic;
using System.Drawing;
using Branelor.DataStream;

namespace Branelor.CMOS.GuiTools
{
    /// <summary>
    /// Draws the soma and axon shape on a panel with the appropriate coloring.
    /// </summary>
    public class NeuronLayout
    {
        /// <summary>
        /// Gets and sets the pen width of the axon
        /// </summary>
        public int AxonPenWidth { get; set; } = 1;

        /// <summary>
        /// Gets and sets the pen width of the selected axon
        /// </summary>
        public int AxonPenWidthSelected { get; set; } = 3;

        /// <summary>
        /// Sets and gets the color of the soma
        /// </summary>
        public Color SomaColor { get; set; } = Color.White;

        /// <summary>
        /// Sets and gets the color of the selected soma
        /// </summary>
        public Color SomaColorSelected { get; set; } = Color.Red;
        /// <summary>
        /// Sets and gets the color of the axon
        /// </summary>
        public Color AxonColor { get; set; } = Color.White;

        /// <summary>
        /// Sets and gets the color of the selected axon
        /// </summary>
        public Color AxonColorSelected { get; set; } = Color.Red;

        /// <summary>
        /// The bitmap size of panel to paint on
        /// </summary>
        private Size bitmapSize;

        /// <summary>
        /// The regtangle of the paintable soma
        /// </summary>
        private Rectangle somaRect;

        /// <summary>
        /// Is the neuron selected?
        /// </summary>
        private bool selected;
        /// <summary>
        /// Sets or gets the selection status for a neuron
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                if (selected)
                {
                    somaColor = SomaColorSelected;
                    somaFillColor = SomaColorSelected;
                    axonColor = AxonColorSelected;
                    axonPenWidth = AxonPenWidthSelected;
                }
                else
                {
                    somaColor = SomaColor;
                    somaFillColor = SomaColor;
                    axonColor = AxonColor;
                    axonPenWidth = AxonPenWidth;
                }
            }
        }

        /// <summary>
        /// The neuron display mode. Options: Somas, Axons, Network, None
        /// </summary>
        public enViewMode ViewMode { get; set; }

        /// <summary>
        /// The neuron display mode.
        /// </summary>
        public enum enViewMode
        {
            /// <summary>
            /// Neither axons nor somas will be displayed
            /// </summary>
            None = 0,
            /// <summary>
            /// Somas only will be displayed
            /// </summary>
            Somas = 1,
            /// <summary>
            /// Axons only will be displayed
            /// </summary>
            Axons = 2,
            /// <summary>
            /// Both Axons and somas will be displayed
            /// </summary>
            Network = 3
        }
        /// <summary>
        /// Active color to paint the neuron
        /// </summary>
        private Color somaColor = Color.White;
        /// <summary>
        /// Active color to fill paint the neuron
        /// </summary>
        private Color somaFillColor = Color.White;
        /// <summary>
        /// Active color to paint the axon
        /// </summary>
        private Color axonColor = Color.White;
        private int axonPenWidth = 1;

        /// <summary>
        /// Sets and gets the neuron ID
        /// </summary>
        public int ID { get; private set; }
        /// <summary>
        /// Sets and gets the soma center coordinate
        /// </summary>
        public Tuple<double, double> SomaCenter { get; private set; }
        /// <summary>
        /// Sets and gets the axon coordinates
        /// </summary>
        public List<Tuple<double, double>> Axon { get; private set; }
        /// <summary>
        /// The sensor's frame on which the soma is actually displayed.
        /// The soma visualization frame on the screen shows a rescaled version which adapts to the screen resolution.
        /// </summary>
        public Frame SensorFrame { get; private set; }

        /// <summary>
        /// Initializes the graphics elements for the neurons. Sets the default display mode to display the entire neuron network.
        /// </summary>
        public NeuronLayout(int id, Tuple<double, double> somaCenter, List<Tuple<double, double>> axon, Frame sensorFrame)
        {
            ID = id;
            Axon = new List<Tuple<double, double>>();
            foreach (Tuple<double,double> point in axon)
            {
                Axon.Add(new Tuple<double, double>(point.Item1, point.Item2));
            }
            SomaCenter = new Tuple<double, double>(somaCenter.Item1, somaCenter.Item2);
            SensorFrame = sensorFrame;
            ViewMode = enViewMode.Network;
            Selected = false;
        }
        /// <summary>
        /// Are the given coordinates inside the soma region
        /// </summary>
        /// <param name="x">X coordinate of the tested point</param>
        /// <param name="y">Y coordinate of the tested point</param>
        /// <returns>Are the given coordinates inside the soma region</returns>
        public bool Inside(int x, int y)
        {
            return somaRect.Contains(x, y);
        }
        /// <summary>
        /// Paint the soma region
        /// </summary>
        /// <param name="gr">The graphics to paint on</param>
        /// <param name="bitmapSize">The bitmap size to resize the soma shape to</param>
        public void PaintSoma(Graphics gr, Size bitmapSize)
        {
            if (ViewMode == enViewMode.Somas || ViewMode == enViewMode.Network)
            { 
                this.bitmapSize = bitmapSize;
                float scaleX = (float)bitmapSize.Width / SensorFrame.Width;
                float scaleY = (float)bitmapSize.Height / SensorFrame.Height;
                int rectWidth = (int)((1) * scaleX);
                int rectHeight = (int)((1) * scaleY);
                int x = (int)((SomaCenter.Item1 - 1) * scaleX + scaleX / 2) - rectWidth / 2;
                int y = (int)((SomaCenter.Item2 - 1) * scaleY + scaleY / 2) - rectHeight / 2;
                somaRect = new Rectangle(x, y, rectWidth, rectHeight);
                Pen pen = new Pen(somaColor, 1);
                gr.DrawEllipse(pen, somaRect);
                pen.Dispose();
                SolidBrush br = new SolidBrush(somaFillColor);
                gr.FillEllipse(br, new Rectangle(x, y, rectWidth, rectHeight));
                br.Dispose();
            }
        }
        /// <summary>
        /// Paint the axon
        /// </summary>
        /// <param name="gr">The graphics to paint on</param>
        /// <param name="bitmapSize">The bitmap size to resize the soma shape to</param>
        public void PaintAxon(Graphics gr, Size bitmapSize)
        {
            if (ViewMode == enViewMode.Axons || ViewMode == enViewMode.Network)
            { 
                this.bitmapSize = bitmapSize;
                float scaleX = (float)bitmapSize.Width / SensorFrame.Width;
                float scaleY = (float)bitmapSize.Height / SensorFrame.Height;
                if (Axon.Count > 0)
                {
                    PointF[] points = new PointF[Axon.Count];
                    for (int i = 0; i < Axon.Count; i++)
                    {
                        PointF point = new PointF();
                        point.X = (float)(((Axon[i].Item1 - 1) * scaleX + scaleX / 2.0f));
                        point.Y = (float)(((Axon[i].Item2 - 1) * scaleY + scaleY / 2.0f));
                        points[i] = point;
                    }
                    Pen pen = new Pen(axonColor, axonPenWidth);
                    gr.DrawCurve(pen, points);
                    pen.Dispose();
                }
            }
        }
    }
}
