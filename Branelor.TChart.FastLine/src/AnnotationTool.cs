/*
 * Places text annotations in the four corners of the chart's plot area, keyed by an integer id,
 * and stacks annotations that share a corner. Adding an annotation computes its corner position
 * from the pixel ranges of the bottom and left axes, with a 2-pixel margin. It then shifts the new
 * annotation past any existing ones in the same corner. Removing an annotation deactivates it,
 * takes it out of the chart's tools and re-packs all four corners so that gaps close.
 * PositionAnnotations re-anchors each stored annotation to its corner and sets its visibility from
 * the bottom axis pixel positions.
 */
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Tools;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// The annotation tool for the TChart.
    /// </summary>
    public class AnnotationTool
    {
        #region Public Types

        /// <summary>
        /// Enumeration of possible annotation positions on the chart.
        /// </summary>
        public enum enAnnotationPosition
        {
            /// <summary>
            /// Left tob of the chart.
            /// </summary>
            LeftTop,

            /// <summary>
            /// Left bottom of the chart.
            /// </summary>
            LeftBottom,

            /// <summary>
            /// Right top of the chart.
            /// </summary>
            RightTop,

            /// <summary>
            /// Right bottom of the chart.
            /// </summary>
            RightBottom
        }
        #endregion

        #region Private Fields

        private FastLine fastLine;
        /// <summary>
        /// Keyed by the caller's id. Each value's Position tells which corner it belongs to, and
        /// both the overlap check and CompressAnnotation group annotations by that Position.
        /// </summary>
        private Dictionary<int, Annotation> annotations = new Dictionary<int, Annotation>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationTool"/> class.
        /// </summary>
        /// <param name="fast">Reference to the parent <see cref="FastLine"/> tool.</param>
        public AnnotationTool(FastLine fast)
        {
            fastLine = fast;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new annotation at the given position.
        /// </summary>
        /// <param name="id">The ID of the annotation.</param>
        /// <param name="text">The text of the annotation.</param>
        /// <param name="pos">The annotation position.</param>
        public void AddAnnotation(int id, string text, enAnnotationPosition pos)
        {
            // Adding an id that already exists replaces the old annotation. Removing it first also
            // re-packs the corners, so the Add at the end never meets a duplicate key.
            if (annotations.ContainsKey(id))
            {
                // remove annotation if already exists
                RemoveAnnotation(id);
            }

            Annotation a = new Annotation(fastLine.tChart.Chart);
            a.Text = text;
            switch (pos)
            {
                case enAnnotationPosition.LeftBottom:
                    a.Position = AnnotationPositions.LeftBottom;
                    // Corner math works in pixels. For example, a bottom axis from 40 to 600, a
                    // left axis from 10 to 300 and a height of 20 put a LeftBottom annotation at
                    // Left 42 and Top 278.
                    a.Left = fastLine.tChart.Axes.Bottom.IStartPos + 2;
                    a.Top = fastLine.tChart.Axes.Left.IEndPos - a.Height - 2;
                    break;
                case enAnnotationPosition.LeftTop:
                    a.Position = AnnotationPositions.LeftTop;
                    a.Left = fastLine.tChart.Axes.Bottom.IStartPos + 2;
                    a.Top = fastLine.tChart.Axes.Left.IStartPos + 2;
                    break;
                case enAnnotationPosition.RightBottom:
                    a.Position = AnnotationPositions.RightBottom;
                    a.Left = fastLine.tChart.Axes.Bottom.IEndPos - a.Width - 2;
                    a.Top = fastLine.tChart.Axes.Left.IEndPos - a.Height - 2;
                    break;
                case enAnnotationPosition.RightTop:
                    a.Position = AnnotationPositions.RightTop;
                    a.Left = fastLine.tChart.Axes.Bottom.IEndPos - a.Width - 2;
                    a.Top = fastLine.tChart.Axes.Left.IStartPos + 2;
                    break;
            }
            // The annotation is activated only when neither bottom axis pixel position is zero.
            // Otherwise its Active state is left as the constructor set it.
            if (fastLine.tChart.Axes.Bottom.IStartPos != 0 && fastLine.tChart.Axes.Bottom.IEndPos != 0)
            {
                a.Active = true;
            }

            // Gives the annotation a plain white box with no shadow and an invisible border.
            a.Shape.Shadow.Visible = false;
            a.Shape.ImageTransparent = true;
            a.Shape.Color = Color.White;
            a.Shape.Pen.Color = Color.Transparent;

            // check overlapping
            foreach (Annotation p in annotations.Values)
            {
                // Only annotations in the same corner are compared. In a bottom corner, an
                // existing one at or above the new Top pushes the new one up to p.Top − a.Height:
                // with p at 278 and a height of 20, the new Top becomes 258. In a top corner, the
                // new one moves down to p.Top + p.Height.
                if (p.Position == a.Position)
                {
                    switch (pos)
                    {
                        case enAnnotationPosition.LeftBottom:
                        case enAnnotationPosition.RightBottom:
                            if (p.Top <= a.Top)
                            {
                                a.Top = p.Top - a.Height;
                            }
                            break;

                        case enAnnotationPosition.LeftTop:
                        case enAnnotationPosition.RightTop:
                            if (p.Top >= a.Top)
                            {
                                a.Top = p.Top + p.Height;
                            }
                            break;
                    }
                }
            }
            annotations.Add(id, a);
        }

        /// <summary>
        /// Removes an annotation.
        /// </summary>
        /// <param name="id">The ID of the annotation to be removed.</param>
        public void RemoveAnnotation(int id)
        {
            // An unknown id is ignored, but the corners are still compressed.
            if (annotations.ContainsKey(id))
            {
                // The annotation is deactivated before it is removed from the chart's tool
                // collection.
                annotations[id].Active = false;
                fastLine.tChart.Tools.Remove(annotations[id]);
                annotations.Remove(id);
            }
            CompressAnnotations();
        }

        /// <summary>
        /// Removes all annotations.
        /// </summary>
        public void RemoveAnnotations()
        {
            // Keys are copied with ToList because RemoveAnnotation changes the dictionary.
            // Enumerating Keys directly while removing would throw an InvalidOperationException.
            foreach (var id in annotations.Keys.ToList())
            {
                RemoveAnnotation(id);
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Re-packs each corner in turn. RemoveAnnotation calls this after every removal.
        /// </summary>
        internal void CompressAnnotations()
        {
            CompressAnnotation(AnnotationPositions.LeftBottom);
            CompressAnnotation(AnnotationPositions.LeftTop);
            CompressAnnotation(AnnotationPositions.RightBottom);
            CompressAnnotation(AnnotationPositions.RightTop);
        }

        /// <summary>
        /// Anchors every stored annotation to its corner's base position; this method does not
        /// stack them. Afterwards each annotation is hidden only when both bottom axis pixel
        /// positions are zero.
        /// </summary>
        internal void PositionAnnotations()
        {
            foreach (Annotation ann in annotations.Values)
            {
                switch (ann.Position)
                {
                    case AnnotationPositions.LeftBottom:
                        ann.Position = AnnotationPositions.LeftBottom;
                        ann.Left = fastLine.tChart.Axes.Bottom.IStartPos + 2;
                        ann.Top = fastLine.tChart.Axes.Left.IEndPos - ann.Height - 2;
                        break;

                    case AnnotationPositions.LeftTop:
                        ann.Position = AnnotationPositions.LeftTop;
                        ann.Left = fastLine.tChart.Axes.Bottom.IStartPos + 2;
                        ann.Top = fastLine.tChart.Axes.Left.IStartPos + 2;
                        break;

                    case AnnotationPositions.RightBottom:
                        ann.Position = AnnotationPositions.RightBottom;
                        ann.Left = fastLine.tChart.Axes.Bottom.IEndPos - ann.Width - 2;
                        ann.Top = fastLine.tChart.Axes.Left.IEndPos - ann.Height - 2;
                        break;

                    case AnnotationPositions.RightTop:
                        ann.Position = AnnotationPositions.RightTop;
                        ann.Left = fastLine.tChart.Axes.Bottom.IEndPos - ann.Width - 2;
                        ann.Top = fastLine.tChart.Axes.Left.IStartPos + 2;
                        break;
                }
                if (fastLine.tChart.Axes.Bottom.IStartPos == 0 && fastLine.tChart.Axes.Bottom.IEndPos == 0)
                {
                    ann.Active = false;
                }
                else
                {
                    ann.Active = true;
                }
            }
        }
        #endregion

        #region Private Methods
        private void CompressAnnotation(AnnotationPositions pos)
        {
            // Collects the annotations of one corner, sorted by Top from the highest on screen to
            // the lowest.
            List<Annotation> anList =
                annotations
                .Where(x => x.Value.Position == pos)
                .Select(x => x.Value)
                .OrderBy(x => x.Top)
                .ToList();

            if (pos == AnnotationPositions.LeftTop || pos == AnnotationPositions.RightTop)
            {
                // Top corners are packed downward from the left axis start pixel + 2, with each
                // Top set to the previous Top + Height. For example, a start of 10 and heights of
                // 20 and 15 give Tops 12 and 32.
                int lastBottom = fastLine.tChart.Axes.Left.IStartPos + 2;
                for (int i = 0; i < anList.Count; i++)
                {
                    if (anList[i].Top != lastBottom)
                    {
                        anList[i].Top = lastBottom;
                    }
                    lastBottom = anList[i].Top + anList[i].Height;
                }
            }
            else
            {
                // Bottom corners are packed upward from the left axis end pixel − 2, so each
                // annotation's bottom edge touches lastTop. For example, an end of 300 and two
                // heights of 20 place the first sorted annotation at Top 278 and the second at
                // 258.
                int lastTop = fastLine.tChart.Axes.Left.IEndPos - 2;
                for (int i = 0; i < anList.Count; i++)
                {
                    if (anList[i].Top != lastTop - anList[i].Height)
                    {
                        anList[i].Top = lastTop - anList[i].Height;
                    }
                    lastTop = anList[i].Top;
                }
            }
        }
        #endregion
    }
}
