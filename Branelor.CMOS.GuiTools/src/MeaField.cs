/*
 * Shows a sensor activity bitmap enlarged so that each sensor becomes a square block of pixels,
 * and overlays rectangular ROI cursors and neuron layouts that the user can select, create, move
 * and resize with the mouse. ROI state lives in a SettingsRois store: the panel subscribes to its
 * events and mirrors each ROI as a RoiCursor in pixel coordinates, while mouse gestures write
 * changed sensor regions back into that store. Sensor2Pixel and Pixel2Sensor convert between
 * 1-based sensor coordinates and pixels using sensorSize. SizePlot derives sensorSize from the
 * panel size and the visible chip region, and every mouse, paint and conversion path depends on
 * it. A gesture runs in three steps: OnMouseDown sets one of selectRoi, selectRoiBorder or newRoi,
 * OnMouseMove acts on that flag, and OnMouseUp commits the result and clears all of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;



namespace Branelor.CMOS.GuiTools
{
    public class MeaField : Panel
    {
        /// <summary>
        /// How clicks act on ROIs: Off ignores them, Single turns a click outside any cursor into a
        /// one-sensor ROI, and Multiple adds a rubber band for new ROIs, moving, and border
        /// resizing when EnableRoiResize is set.
        /// </summary>
        public enum enSensorSelection
        {
            Off,
            Single,
            Multiple
        }
        /// <summary>
        /// With Single, OnMouseUp asks the store to remove its ROIs before adding a newly drawn
        /// one; with Multiple it adds without removing.
        /// </summary>
        public enum enSiteSelection
        {
            Single,
            Multiple,
        }
        /// <summary>
        /// Off disables neuron hit tests in OnMouseDown and OnMouseMove; Single reports the first
        /// neuron layout found under a click.
        /// </summary>
        public enum enNeuronSelection
        {
            Off,
            Single,
        }
        /// <summary>
        /// Which edge of the selected cursor a border drag changes; set in OnMouseDown and read by
        /// ResizeRoiCursor.
        /// </summary>
        private enum enBorder
        {
            Left,
            Top,
            Right,
            Bottom
        }
        /// <summary>
        /// Held by the ChipRegion setter and by AdjustMap, so a region change and a map rescale
        /// cannot run at the same time on different threads; Monitor locks are reentrant, so the
        /// setter reaching AdjustMap through SizePlot does not deadlock.
        /// </summary>
        object settingsUpdate = new object();

        /// <summary>
        /// Pixel width and height of one sensor on screen; SizePlot keeps it square and at least 2,
        /// and it is the divisor in every pixel/sensor conversion.
        /// </summary>
        private Size sensorSize;
        /// <summary>
        /// Chip region in sensor units; its width and height decide sensorSize and the drawn size
        /// of the map.
        /// </summary>
        private Roi visibleChipRegion;

        /// <summary>
        /// Unscaled activity map with one pixel per sensor, kept so it can be rescaled whenever
        /// sensorSize changes.
        /// </summary>
        private Bitmap sensorActivityMap = new Bitmap(1, 1);
         
        /// <summary>
        /// Rubber band corners are in pixels and snapped to sensor boundaries; drawRubberBand
        /// decides whether OnPaint draws them.
        /// </summary>
        private bool drawRubberBand;
        private Point rubberBandOrigin;
        private Point rubberBandCurrent;

        /// <summary>
        /// Cursors keyed by ROI ID, mirroring IDs held in Settings; SizePlot recomputes their pixel
        /// regions from the store's sensor regions.
        /// </summary>
        Dictionary<int, RoiCursor> roiCursors = new Dictionary<int, RoiCursor>();
        Dictionary<int, NeuronLayout> neuronLocations = new Dictionary<int, NeuronLayout>();
        /// <summary>
        /// View mode remembered so that layouts passed later to SetNetworkLocations get the same
        /// mode.
        /// </summary>
        NeuronLayout.enViewMode mode = NeuronLayout.enViewMode.Network;

        enBorder RoiBorder = enBorder.Bottom;
        Point mouseLastLocation;
        /// <summary>
        /// Mouse travel in pixels not yet applied to a cursor; drags move or resize only in whole
        /// sensors and keep the remainder here for the next call.
        /// </summary>
        Point diff;

        /// <summary>
        /// Gesture flags are set in OnMouseDown, acted on in OnMouseMove and cleared together in
        /// OnMouseUp; moveRoi distinguishes a drag of a selected cursor from a plain click on it.
        /// </summary>
        bool mouseDown;
        bool selectRoi;
        bool newRoi;
        bool moveRoi;
        bool selectRoiBorder;

        public MeaField() : base()
        {
            // These subscriptions keep roiCursors in step with the store for resets, single adds,
            // changes and removals, and for bulk set and remove.
            Settings = new SettingsRois();
            Settings.EvtReset += Settings_EvtReset;
            Settings.EvtRoiAdded += Settings_EvtRoiAdded;
            Settings.EvtRoiChanged += Settings_EvtRoiChanged;
            Settings.EvtRoiRemoved += Settings_EvtRoiRemoved;
            Settings.EvtSetRois += Settings_EvtSetRois;
            Settings.EvtRemoveRois += Settings_EvtRemoveRois;

            // Nearest-neighbour scaling with a half-pixel offset draws each sensor as a sharp
            // square block without a half-pixel shift at the edges.
            InterpolationMode = InterpolationMode.NearestNeighbor;
            PixelOffsetMode = PixelOffsetMode.Half;

            // Double buffering avoids flicker from the frequent Refresh and Invalidate calls
            // during drags.
            DoubleBuffered = true;
            BackColor = Color.White;
            BackgroundImageLayout = ImageLayout.None;
            // Initial chip region; SizePlot below derives sensorSize from it and the default panel
            // size, clamped to at least 2.
            visibleChipRegion = new Roi(1, 1, 65, 65);
            sensorSize = new Size(1, 1);

            SensorSelection = enSensorSelection.Off;
            SiteSelection = enSiteSelection.Single;
            NeuronSelection = enNeuronSelection.Off;
            EnableRoiResize = false;
            EnableRoiOverlap = false;
            SizePlot();
        }

        public InterpolationMode InterpolationMode { get; set; }
        public PixelOffsetMode PixelOffsetMode { get; set; }

        public SettingsRois Settings { get; private set; }
        public Roi ChipRegion
        {
            get { return visibleChipRegion; }
            set
            {
                // Replacing the region changes sensorSize, so SizePlot rescales the map and
                // rebuilds every cursor's pixel region before listeners are told. The event also
                // carries the store so listeners can read the ROIs.
                lock (settingsUpdate)
                {
                    visibleChipRegion = value;
                    SizePlot();
                    if (EvtChipRegion != null)
                    {
                        EvtChipRegion(new ChipRegionEventArgs(visibleChipRegion, Settings));
                    }
                }
            }
        }

        public enNeuronSelection NeuronSelection { get; set; }
        public enSensorSelection SensorSelection { get; set; }
        public enSiteSelection SiteSelection { get; set; }
        public event Action<ChipRegionEventArgs> EvtChipRegion;
        public event Action<NeuronSelectionEventArgs> EvtNeuronSelection;

        /// <summary>
        /// ID of the cursor acted on by moves, resizes and mouse-up commits; -1 when no cursor
        /// remains after a removal.
        /// </summary>
        public int SelectedRoiCursorID { get; private set; }
        public event Action<RoiCursorEventArgs> EvtROICursorAdded;
        public event Action<RoiCursorEventArgs> EvtROICursorRemoved;
        public event Action<RoiCursorEventArgs> EvtRoiCursorPos;
        public event Action<RoiCursorEventArgs> EvtROICursorMove;
        public event Action<RoiCursorEventArgs> EvtRoiCursorSelect;
        public event Action<RoiCursorEventArgs> EvtROICursorSize;
        public event Action<SettingsRois.SetRoisEventArgs> EvtSetRois;
        public event Action<SettingsRois.RemoveRoisEventArgs> EvtRemoveRois;
        public event Action<MousePositionEventArgs> EvtMousePosition;

        /// <summary>
        /// EnableRoiResize turns on border hit tests for resizing in Multiple mode;
        /// EnableRoiOverlap skips the overlap checks on move, resize and rubber band.
        /// </summary>
        public bool EnableRoiResize { get; set; }
        public bool EnableRoiOverlap { get; set; }

        /// <summary>
        /// Creates a cursor for each ROI ID in the store. AddRoiCursor throws if an ID already has
        /// a cursor, so this expects an empty roiCursors. The last ID added ends up selected.
        /// </summary>
        public void InitializeRois()
        {
            foreach(Int32 roiID in Settings.GetRoiIDs())
            {
                AddRoiCursor(Settings.GetRoi(roiID)); 
            }
        }

        /// <summary>
        /// Keeps the raw map and shows a copy enlarged by sensorSize; forceUpdate makes the control
        /// process the pending repaint at once instead of waiting for the message loop.
        /// </summary>
        public void SetMap(Bitmap bm, bool forceUpdate)
        {
            sensorActivityMap = bm;
            BackgroundImage = AdjustMap(sensorActivityMap, sensorSize);
            if (forceUpdate)
            {
                Update();
            }
        }

        /// <summary>
        /// Replaces the map with a blank bitmap of one pixel per visible sensor, so later rescaling
        /// in SizePlot keeps it blank.
        /// </summary>
        public void ClearMap()
        {
            sensorActivityMap = new Bitmap(visibleChipRegion.Width, visibleChipRegion.Height);
            BackgroundImage = AdjustMap(sensorActivityMap, sensorSize);
            Invalidate();
        }

        /// <summary>
        /// Returns a bitmap bm.Width×sensorSize.Width by bm.Height×sensorSize.Height, with bm
        /// stretched over the chip region's pixel size. For example, a 65×65 map with a 65×65
        /// region and 4-pixel sensors becomes 260×260. A non-positive sensor size returns bm
        /// unscaled.
        /// </summary>
        Bitmap AdjustMap(Bitmap bm, Size sensorSize)
        {
            lock (settingsUpdate)
            {
                if (sensorSize.Width > 0 && sensorSize.Height > 0)
                {
                    Bitmap img = new Bitmap(bm.Width * sensorSize.Width, bm.Height * sensorSize.Height);
                    Graphics g = Graphics.FromImage(img);
                    g.InterpolationMode = InterpolationMode;
                    g.PixelOffsetMode = PixelOffsetMode;
                    g.DrawImage(bm, 0, 0, visibleChipRegion.Width * sensorSize.Width, visibleChipRegion.Height * sensorSize.Height);
                    g.Dispose();
                    return img;
                }
                return bm;
            }
        }

        /// <summary>
        /// Keeps the caller's dictionary itself rather than a copy, and applies the current view
        /// mode to every layout before repainting.
        /// </summary>
        public void SetNetworkLocations (Dictionary<int, NeuronLayout> locations)
        {
            neuronLocations = locations;
            foreach (var n in neuronLocations.Values)
            {
                n.ViewMode = mode;
            }
            Invalidate();
        }

        /// <summary>
        /// Clears the held dictionary in place; after SetNetworkLocations that is the caller's own
        /// instance.
        /// </summary>
        public void ClearNetworkLocations()
        {
            neuronLocations.Clear();
            Invalidate();
        }

        /// <summary>
        /// Deselects every layout first so at most one is selected; an unknown sourceID leaves none
        /// selected.
        /// </summary>
        public void SelectNetworkNeuron(int sourceID)
        {
            foreach (var n in neuronLocations.Values)
            {
                n.Selected = false;
            }
            if (neuronLocations.ContainsKey(sourceID))
            {
                neuronLocations[sourceID].Selected = true;
            }
            Invalidate();
        }
        public void SetNetworkView (NeuronLayout.enViewMode mode)
        {
            this.mode = mode;
            foreach (var n in neuronLocations.Values)
            {
                n.ViewMode = mode;
            }
            Invalidate();
        }

        #region EventHandling
        /// <summary>
        /// A store reset re-adds a cursor for each ROI, and AddRoiCursor throws for any ID whose
        /// cursor is still present.
        /// </summary>
        void Settings_EvtReset()
        {
            InitializeRois();
        }
        void Settings_EvtRoiAdded(SettingsRoi.ResetEventArgs obj)
        {
            AddRoiCursor(obj.Settings);
        }
        /// <summary>
        /// Pushes the changed sensor region and style into the existing cursor; SetRoi ignores IDs
        /// without a cursor.
        /// </summary>
        void Settings_EvtRoiChanged(SettingsRoi.ResetEventArgs obj)
        {
            SetRoi(obj.Settings);
        }
        void Settings_EvtRoiRemoved(SettingsRoi.ResetEventArgs obj)
        {
            RemoveRoiCursor(obj.Settings.RoiID);
        }
        private void Settings_EvtRemoveRois(SettingsRois.RemoveRoisEventArgs obj)
        {
            // The keys are copied first because removing from a dictionary while enumerating its
            // Keys throws InvalidOperationException.
            foreach (var roiID in new List<int>(roiCursors.Keys))
            {
                if (obj.IDs.Contains(roiID))
                {
                    roiCursors.Remove(roiID);
                }
            }
            Invalidate();
            // Listeners hear about the bulk removal only when the store asked for notification.
            if (obj.Notify)
            {
                EvtRemoveRois?.Invoke(obj);
            }
        }

        /// <summary>
        /// Only IDs without a cursor get one; existing cursors keep their current region and style.
        /// </summary>
        private void Settings_EvtSetRois(SettingsRois.SetRoisEventArgs obj)
        {
            SetRoisCursors(obj.Settings);
            EvtSetRois?.Invoke(obj);
        }
        #endregion EventHandling

        #region AddRoiCursor
        /// <summary>
        /// Mirrors one stored ROI as a cursor and makes it the selection; a duplicate ID throws
        /// ArgumentException before any state changes. The cursor receives the panel size, and the
        /// added event carries the store's sensor region rather than one converted back from
        /// pixels.
        /// </summary>
        void AddRoiCursor(SettingsRoi settings)
        {
            if (roiCursors.ContainsKey(settings.RoiID))
            {
                throw new ArgumentException("ROI Cursor with ID " + settings.RoiID + " already exists.");
            }
            SelectedRoiCursorID = settings.RoiID;
            Roi pixelRegion = Sensor2Pixel(settings.SensorRegion);

            RoiCursor cursor = new RoiCursor(settings.RoiID, pixelRegion, Size);
            cursor.Color = settings.Color;
            cursor.Visible = settings.Visible;
            cursor.ShowCrossHairLines = settings.ShowCrossHairLines;
            cursor.PenWidth = settings.PenWidth;
            cursor.DashStyle = settings.DashStyle;
            cursor.RectFillColor = settings.RectFillColor;
            cursor.RectFillColorAlpha = settings.RectFillColorAlpha;

            roiCursors.Add(settings.RoiID, cursor);
            Invalidate();

            EvtROICursorAdded?.Invoke(new RoiCursorEventArgs(SelectedRoiCursorID, settings.SensorRegion));
        }
        /// <summary>
        /// Bulk form of AddRoiCursor that skips IDs already shown instead of throwing and raises no
        /// added event; the last new cursor visited becomes selected.
        /// </summary>
        void SetRoisCursors(Dictionary<int, SettingsRoi> settings)
        {
            foreach (var s in settings.Values)
            {
                if (!roiCursors.ContainsKey(s.RoiID))
                {
                    SelectedRoiCursorID = s.RoiID;
                    Roi pixelRegion = Sensor2Pixel(s.SensorRegion);
                    RoiCursor cursor = new RoiCursor(s.RoiID, pixelRegion, Size);
                    cursor.Color = s.Color;
                    cursor.Visible = s.Visible;
                    cursor.ShowCrossHairLines = s.ShowCrossHairLines;
                    cursor.PenWidth = s.PenWidth;
                    cursor.DashStyle = s.DashStyle;
                    cursor.RectFillColor = s.RectFillColor;
                    cursor.RectFillColorAlpha = s.RectFillColorAlpha;
                    roiCursors.Add(s.RoiID, cursor);
                }
            }
            Invalidate();
        }
        #endregion AddRoiCursor

        #region RemoveRoiCursor
        /// <summary>
        /// The removed region is converted before the cursor is dropped, because it is read from
        /// that cursor. Afterwards the first remaining key in dictionary order is selected and
        /// announced; with no cursors left, the selection becomes -1 with an empty Roi. Unknown IDs
        /// do nothing.
        /// </summary>
        void RemoveRoiCursor(int id)
        {
            if (roiCursors.ContainsKey(id))
            {
                Roi removedRegion = Pixel2Sensor(roiCursors[id].PixelRegion);
                roiCursors.Remove(id);
                EvtROICursorRemoved?.Invoke(new RoiCursorEventArgs(id, removedRegion));
                List<int> keys = new List<int>(roiCursors.Keys);
                if (keys.Count > 0)
                {
                    SelectedRoiCursorID = keys[0];
                    if (EvtRoiCursorSelect != null)
                    {
                        Roi sensorRegion = Pixel2Sensor(roiCursors[SelectedRoiCursorID].PixelRegion);
                        EvtRoiCursorSelect(new RoiCursorEventArgs(SelectedRoiCursorID, sensorRegion));
                    }
                }
                else
                {
                    SelectedRoiCursorID = -1;
                    EvtRoiCursorSelect?.Invoke(new RoiCursorEventArgs(SelectedRoiCursorID, new Roi()));
                }
                    Invalidate();
            }
        }


        /// <summary>
        /// Drops every cursor and clears the selection without raising any events.
        /// </summary>
        void RemoveRoiCursor()
        {
            roiCursors.Clear();
            SelectedRoiCursorID = -1;
            Invalidate();
        }
        #endregion RemoveRoiCursor

        #region Cursor Positioning
        /// <summary>
        /// Position and size are compared and applied separately. A moved ROI raises only
        /// EvtRoiCursorPos, a resized one only EvtROICursorSize, and one that changed both raises
        /// both; the style is copied every time.
        /// </summary>
        void SetRoi(SettingsRoi roi)
        {
            if (roiCursors.ContainsKey(roi.RoiID))
            {
                Roi pixelRegion = Sensor2Pixel(roi.SensorRegion);
                if (pixelRegion.Left != roiCursors[roi.RoiID].PixelRegion.Left || pixelRegion.Top != roiCursors[roi.RoiID].PixelRegion.Top)
                {
                    roiCursors[roi.RoiID].PixelRegion.Left = pixelRegion.Left;
                    roiCursors[roi.RoiID].PixelRegion.Top = pixelRegion.Top;
                    Roi sensorRegion = Pixel2Sensor(roiCursors[roi.RoiID].PixelRegion);
                    EvtRoiCursorPos?.Invoke(new RoiCursorEventArgs(roi.RoiID, sensorRegion));
                }
                if (pixelRegion.Width != roiCursors[roi.RoiID].PixelRegion.Width || pixelRegion.Height != roiCursors[roi.RoiID].PixelRegion.Height)
                {
                    roiCursors[roi.RoiID].PixelRegion.Width = pixelRegion.Width;
                    roiCursors[roi.RoiID].PixelRegion.Height = pixelRegion.Height;
                    Roi sensorRegion = Pixel2Sensor(roiCursors[roi.RoiID].PixelRegion);
                    EvtROICursorSize?.Invoke(new RoiCursorEventArgs(roi.RoiID, sensorRegion));
                }
                roiCursors[roi.RoiID].Color = roi.Color;
                roiCursors[roi.RoiID].ShowCrossHairLines = roi.ShowCrossHairLines;
                roiCursors[roi.RoiID].Visible = roi.Visible;
                roiCursors[roi.RoiID].DashStyle = roi.DashStyle;
                roiCursors[roi.RoiID].RectFillColor = roi.RectFillColor;
                roiCursors[roi.RoiID].PenWidth = roi.PenWidth;
                Invalidate();
            }
        }
        /// <summary>
        /// Moves only in whole sensors, once the accumulated travel exceeds one sensor on either
        /// axis. With 4-pixel sensors and diff.X of 9, nWrite is 8 and 1 pixel stays in diff. A
        /// diff.X of -9 gives -8 and keeps -1, because C# integer division truncates toward zero.
        /// Exactly 4 does not move yet, since the test is strictly greater.
        /// </summary>
        void PositionRoiCursor(int cursorID, Point mouseLocation)
        {
            if (roiCursors.ContainsKey(cursorID))
            {
                diff.X += mouseLocation.X - mouseLastLocation.X;
                diff.Y += mouseLocation.Y - mouseLastLocation.Y;
                mouseLastLocation.X = mouseLocation.X;
                mouseLastLocation.Y = mouseLocation.Y;

                if (Math.Abs(diff.X) > sensorSize.Width || Math.Abs(diff.Y) > sensorSize.Height)
                {
                    Int32 nWrite = (diff.X / sensorSize.Width) * sensorSize.Width;
                    Int32 nLines = (diff.Y / sensorSize.Height) * sensorSize.Height;
                    diff.X = diff.X % sensorSize.Width;
                    diff.Y = diff.Y % sensorSize.Height;
                    bool move = true;
                    // The trial region is checked first, so a move that would overlap another
                    // cursor is dropped whole and the cursor stays put; the remainder has already
                    // been taken from diff.
                    if (!EnableRoiOverlap)
                    {
                        Roi newRoi = new Roi(roiCursors[cursorID].PixelRegion);
                        newRoi.Left += nWrite;
                        newRoi.Top += nLines;
                        move = !Overlaps(cursorID, newRoi);
                    }
                    if (move)
                    {
                        roiCursors[cursorID].PixelRegion.Left += nWrite;
                        roiCursors[cursorID].PixelRegion.Top += nLines;
                        // After the move the cursor is pushed back inside the panel: negative
                        // edges go to 0, and an edge past Width or Height is set so the cursor
                        // ends at that edge with its size kept.
                        if (roiCursors[cursorID].PixelRegion.Left < 0)
                        {
                            roiCursors[cursorID].PixelRegion.Left = 0;
                        }
                        if (roiCursors[cursorID].PixelRegion.Top < 0)
                        {
                            roiCursors[cursorID].PixelRegion.Top = 0;
                        }
                        if (roiCursors[cursorID].PixelRegion.Right > Width)
                        {
                            roiCursors[cursorID].PixelRegion.Left = Width - roiCursors[cursorID].PixelRegion.Width;
                        }
                        if (roiCursors[cursorID].PixelRegion.Bottom > Height)
                        {
                            roiCursors[cursorID].PixelRegion.Top = Height - roiCursors[cursorID].PixelRegion.Height;
                        }
                    }
                }
                Invalidate();
            }
        }
        /// <summary>
        /// Uses the same whole-sensor stepping as PositionRoiCursor, but only the chosen border
        /// moves. Left and Top shift the origin and shrink the size by the same amount so the
        /// opposite edge stays put; Right and Bottom change only the size. The returned region
        /// belongs to SelectedRoiCursorID.
        /// </summary>
        Roi ResizeRoiCursor(int cursorID, enBorder border, Point mouseLocation)
        {
            diff.X += mouseLocation.X - mouseLastLocation.X;
            diff.Y += mouseLocation.Y - mouseLastLocation.Y;
            mouseLastLocation.X = mouseLocation.X;
            mouseLastLocation.Y = mouseLocation.Y;

            if (Math.Abs(diff.X) > sensorSize.Width || Math.Abs(diff.Y) > sensorSize.Height)
            {
                Int32 nWrite = (diff.X / sensorSize.Width) * sensorSize.Width;
                Int32 nLines = (diff.Y / sensorSize.Height) * sensorSize.Height;
                diff.X = diff.X % sensorSize.Width;
                diff.Y = diff.Y % sensorSize.Height;

                bool resize = true;
                // The trial region applies only the change for the dragged border, so travel along
                // the other axis does not count in the overlap test.
                if (!EnableRoiOverlap)
                {
                    Roi newRoi = new Roi(roiCursors[cursorID].PixelRegion);
                    newRoi.Left += border == enBorder.Left ? nWrite : 0;
                    newRoi.Top += border == enBorder.Top ? nLines : 0;
                    newRoi.Width += border == enBorder.Left ? -nWrite : border == enBorder.Right ? nWrite : 0;
                    newRoi.Height += border == enBorder.Top ? -nLines : border == enBorder.Bottom ? nLines : 0;
                    resize = !Overlaps(cursorID, newRoi);
                }
                if (resize)
                {
                    if (border == enBorder.Left)
                    {
                        // A left-edge step is accepted only if the cursor stays at least one
                        // sensor wide and within this ROI's MaxSensorsPerRoi and MaxColumnsPerRoi;
                        // otherwise the step is discarded. With 4-pixel sensors, a 20-pixel-wide
                        // cursor dragged left by 8 becomes 28 wide (7 columns), which passes only
                        // if MaxColumnsPerRoi is at least 7.
                        if (roiCursors[cursorID].PixelRegion.Width - nWrite >= sensorSize.Width &&
                            Settings.GetRoi(cursorID).MaxSensorsPerRoi >= CalculateSensorsPerRoi(roiCursors[cursorID].PixelRegion.Width - nWrite, roiCursors[cursorID].PixelRegion.Height, sensorSize) &&
                            Settings.GetRoi(cursorID).MaxColumnsPerRoi >= (roiCursors[cursorID].PixelRegion.Width - nWrite) / sensorSize.Width)
                        {
                            roiCursors[cursorID].PixelRegion.Left += nWrite;
                            roiCursors[cursorID].PixelRegion.Width -= nWrite;
                        }
                    }
                    else if (border == enBorder.Top)
                    {
                        // Top and bottom steps check only the height floor and MaxSensorsPerRoi;
                        // the column limit applies to width changes alone.
                        if (roiCursors[cursorID].PixelRegion.Height - nLines >= sensorSize.Height &&
                            Settings.GetRoi(cursorID).MaxSensorsPerRoi >= CalculateSensorsPerRoi(roiCursors[cursorID].PixelRegion.Width, roiCursors[cursorID].PixelRegion.Height - nLines, sensorSize))
                        {
                            roiCursors[cursorID].PixelRegion.Top += nLines;
                            roiCursors[cursorID].PixelRegion.Height -= nLines;
                        }
                    }
                    else if (border == enBorder.Right)
                    {
                        if (roiCursors[cursorID].PixelRegion.Width + nWrite >= sensorSize.Width &&
                            Settings.GetRoi(cursorID).MaxSensorsPerRoi >= CalculateSensorsPerRoi(roiCursors[cursorID].PixelRegion.Width + nWrite, roiCursors[cursorID].PixelRegion.Height, sensorSize) &&
                            Settings.GetRoi(cursorID).MaxColumnsPerRoi >= (roiCursors[cursorID].PixelRegion.Width + nWrite) / sensorSize.Width)
                        {
                            roiCursors[cursorID].PixelRegion.Width += nWrite;
                        }
                    }
                    else if (border == enBorder.Bottom)
                    {
                        if (roiCursors[cursorID].PixelRegion.Height + nLines >= sensorSize.Height &&
                            Settings.GetRoi(cursorID).MaxSensorsPerRoi >= CalculateSensorsPerRoi(roiCursors[cursorID].PixelRegion.Width, roiCursors[cursorID].PixelRegion.Height + nLines, sensorSize))
                        {
                            roiCursors[cursorID].PixelRegion.Height += nLines;
                        }
                    }

                    // Clamping to the panel follows the same rules as in PositionRoiCursor.
                    if (roiCursors[cursorID].PixelRegion.Left < 0)
                    {
                        roiCursors[cursorID].PixelRegion.Left = 0;
                    }
                    if (roiCursors[cursorID].PixelRegion.Top < 0)
                    {
                        roiCursors[cursorID].PixelRegion.Top = 0;
                    }
                    if (roiCursors[cursorID].PixelRegion.Right > Width)
                    {
                        roiCursors[cursorID].PixelRegion.Left = Width - roiCursors[cursorID].PixelRegion.Width;
                    }
                    if (roiCursors[cursorID].PixelRegion.Bottom > Height)
                    {
                        roiCursors[cursorID].PixelRegion.Top = Height - roiCursors[cursorID].PixelRegion.Height;
                    }
                }

            }
            Invalidate();
            return roiCursors[SelectedRoiCursorID].PixelRegion;
        }
        /// <summary>
        /// Counts whole sensors in a pixel rectangle and drops partial ones: a 20×12 rectangle with
        /// 4-pixel sensors holds 5×3 = 15.
        /// </summary>
        int CalculateSensorsPerRoi(Int32 width, Int32 height, Size sensorSize)
        {
            return (width / sensorSize.Width) * (height / sensorSize.Height);
        }
        /// <summary>
        /// True when roi overlaps any cursor other than cursorID, as judged by Roi.Overlaps.
        /// Callers pass -1, the ID used when nothing is selected, for a region no cursor owns yet.
        /// </summary>
        bool Overlaps(int cursorID, Roi roi)
        {
            bool overlapping = false;
            foreach (int key in roiCursors.Keys)
            {
                if (key != cursorID && roiCursors[key].PixelRegion.Overlaps(roi))
                {
                    overlapping = true;
                    break;
                }
            }
            return overlapping;
        }

        #endregion Cursor positioning

        /// <summary>
        /// Cancels only the rubber band; cursors, selection and gesture flags are untouched, and no
        /// repaint is requested.
        /// </summary>
        public void Reset()
        {
            drawRubberBand = false;
            rubberBandOrigin = new Point();
            rubberBandCurrent = new Point();
        }

        #region ReactOnMouseEvents
        /// <summary>
        /// Decides what the coming drag will do by setting selectRoi, selectRoiBorder or newRoi,
        /// and records the press point so the first move measures travel from it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            mouseDown = true;
            mouseLastLocation.X = e.X;
            mouseLastLocation.Y = e.Y;

            // Neuron hits are reported on press with a one-sensor region at the click; only the
            // first layout containing the point is reported.
            if (NeuronSelection != enNeuronSelection.Off)
            {
                switch (NeuronSelection)
                {
                    case enNeuronSelection.Single:
                        foreach (int neuron in neuronLocations.Keys)
                        {
                            if (neuronLocations[neuron].Inside(e.X, e.Y))
                            {
                                Roi sensorRegion = Pixel2Sensor(new Roi(e.X, e.Y, 1, 1));
                                EvtNeuronSelection?.Invoke(new NeuronSelectionEventArgs(neuron, sensorRegion));
                                break;
                            }
                        }
                        break;
                }
            }
            if (SensorSelection != enSensorSelection.Off)
            {
                switch (SensorSelection)
                {
                    // Single mode uses the hit test that includes the cursor border. A press on a
                    // cursor selects it; a press elsewhere marks a new ROI for OnMouseUp.
                    case enSensorSelection.Single:
                        foreach (var cursor in roiCursors)
                        {
                            if (cursor.Value.ContainesWithBorder(e.X, e.Y))
                            {
                                SelectedRoiCursorID = cursor.Value.ID;
                                Roi sensorRegion = Pixel2Sensor(cursor.Value.PixelRegion);
                                EvtRoiCursorSelect?.Invoke(new RoiCursorEventArgs(SelectedRoiCursorID, sensorRegion));
                                selectRoi = true;
                                break;
                            }
                        }
                        if (!selectRoi)
                        {
                            newRoi = true;
                        }
                        break;

                    // The first cursor in dictionary order wins if its interior contains the
                    // press, or its border when resizing is enabled. Borders are tried left, top,
                    // right, bottom, and the pointer shape shows the chosen action.
                    case enSensorSelection.Multiple:
                        foreach (var cursor in roiCursors)
                        {
                            if (cursor.Value.Inside(e.X, e.Y))
                            {
                                SelectedRoiCursorID = cursor.Value.ID;
                                selectRoi = true;
                                Cursor = Cursors.Hand;
                                Roi sensorRegion = Pixel2Sensor(cursor.Value.PixelRegion);
                                EvtRoiCursorSelect?.Invoke(new RoiCursorEventArgs(SelectedRoiCursorID, sensorRegion));
                                break;
                            }
                            else if (EnableRoiResize)
                            {
                                if (cursor.Value.LeftBorder(e.X, e.Y))
                                {
                                    SelectedRoiCursorID = cursor.Value.ID;
                                    selectRoiBorder = true;
                                    RoiBorder = enBorder.Left;
                                    Cursor = Cursors.SizeWE;
                                    break;
                                }
                                else if (cursor.Value.TopBorder(e.X, e.Y))
                                {
                                    SelectedRoiCursorID = cursor.Value.ID;
                                    selectRoiBorder = true;
                                    RoiBorder = enBorder.Top;
                                    Cursor = Cursors.SizeNS;
                                    break;
                                }
                                else if (cursor.Value.RightBorder(e.X, e.Y))
                                {
                                    SelectedRoiCursorID = cursor.Value.ID;
                                    selectRoiBorder = true;
                                    RoiBorder = enBorder.Right;
                                    Cursor = Cursors.SizeWE;
                                    break;
                                }
                                else if (cursor.Value.BottomBorder(e.X, e.Y))
                                {
                                    SelectedRoiCursorID = cursor.Value.ID;
                                    selectRoiBorder = true;
                                    RoiBorder = enBorder.Bottom;
                                    Cursor = Cursors.SizeNS;
                                    break;
                                }
                            }
                        }
                        // A press on empty space starts a rubber band snapped down to the sensor
                        // grid and one sensor large. With 4-pixel sensors, a press at (10, 7)
                        // gives origin (8, 4) and current corner (12, 8).
                        if (!selectRoi && !selectRoiBorder)
                        {
                            newRoi = true;
                            rubberBandOrigin.X = e.X - e.X % sensorSize.Width;
                            rubberBandOrigin.Y = e.Y - e.Y % sensorSize.Height;
                            rubberBandCurrent.X = rubberBandOrigin.X + sensorSize.Width;
                            rubberBandCurrent.Y = rubberBandOrigin.Y + sensorSize.Height;
                        }
                        break;
                }
            }
            
            base.OnMouseDown(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Coordinates are clamped toward the panel so a drag that leaves the control still
            // maps to a sensor at its edge.
            int currentMouseX = e.X, currentMouseY = e.Y;
            if (currentMouseX < 0)
            {
                currentMouseX = 0;
            }
            if (currentMouseX > Width)
            {
                currentMouseX = Width - 1;
            }

            if (currentMouseY < 0)
            {
                currentMouseY = 0;
            }
            if (currentMouseY > Height)
            {
                currentMouseY = Height - 1;
            }

             
                if (SensorSelection != enSensorSelection.Off)
                {
                    if (mouseDown)
                    {
                        // Dragging a selected cursor marks it moved, so OnMouseUp stores the new
                        // position instead of removing the ROI. The move event fires on every
                        // mouse move, even when the cursor did not step.
                        if (selectRoi)
                        {
                            moveRoi = true;
                            PositionRoiCursor(SelectedRoiCursorID, new Point(currentMouseX, currentMouseY));
                            EvtROICursorMove?.Invoke(new RoiCursorEventArgs(SelectedRoiCursorID, Pixel2Sensor(roiCursors[SelectedRoiCursorID].PixelRegion)));

                        }
                        else if (selectRoiBorder)
                        {
                            ResizeRoiCursor(SelectedRoiCursorID, RoiBorder, new Point(currentMouseX, currentMouseY));
                        }
                        else if (newRoi && SensorSelection == enSensorSelection.Multiple)
                        {
                            // Dragging to the left of or above the origin cancels the new ROI: the
                            // band disappears and OnMouseUp adds nothing.
                            if (rubberBandOrigin.X >= currentMouseX || rubberBandOrigin.Y >= currentMouseY)
                            {
                                drawRubberBand = false;
                                newRoi = false;
                                Refresh();
                                return;
                            }
                            // These are the band's right and bottom edges, rounded up past the
                            // pointer to the next sensor boundary. With 4-pixel sensors, x 13
                            // gives 16 and x 16 gives 20, so the sensor under the pointer is
                            // always included.
                            int width = currentMouseX + (sensorSize.Width - currentMouseX % sensorSize.Width);
                            int height = currentMouseY + (sensorSize.Height - currentMouseY % sensorSize.Height);

                            drawRubberBand = true;

                            bool draw = true;
                            if (!EnableRoiOverlap)
                            {
                                Roi rectangle = new Roi(rubberBandOrigin.X, rubberBandOrigin.Y, width - rubberBandOrigin.X, height - rubberBandOrigin.Y);
                                draw = !Overlaps(-1, rectangle);
                            }

                            // The band grows only while the candidate avoids other cursors (unless
                            // overlap is allowed) and stays within the default cursor's sensor and
                            // column limits; otherwise it keeps its last valid size.
                            if (draw && Settings.DefaultRoiCursor.MaxSensorsPerRoi >= CalculateSensorsPerRoi(Math.Abs(rubberBandOrigin.X - width), Math.Abs(rubberBandOrigin.Y - height), sensorSize) &&
                                        Settings.DefaultRoiCursor.MaxColumnsPerRoi >= Math.Abs(rubberBandOrigin.X - width) / sensorSize.Width)
                            {
                                rubberBandCurrent.X = width;
                                rubberBandCurrent.Y = height;
                                Refresh();
                            }

                        }
                    }
                    else // mouse up
                    {
                        // With no button held, the pointer shape previews what a press would do
                        // over the first cursor it is over.
                        bool rectFound = false;
                        foreach (var cursor in roiCursors)
                        {
                            if (cursor.Value.Inside(currentMouseX, currentMouseY))
                            {
                                Cursor = Cursors.Hand;
                                rectFound = true;
                                break;
                            }
                            else if (EnableRoiResize && cursor.Value.LeftBorder(currentMouseX, currentMouseY))
                            {
                                Cursor = Cursors.SizeWE;
                                rectFound = true;
                                break;
                            }
                            else if (EnableRoiResize && cursor.Value.RightBorder(currentMouseX, currentMouseY))
                            {
                                Cursor = Cursors.SizeWE;
                                rectFound = true;
                                break;
                            }
                            else if (EnableRoiResize && cursor.Value.TopBorder(currentMouseX, currentMouseY))
                            {
                                Cursor = Cursors.SizeNS;
                                rectFound = true;
                                break;
                            }
                            else if (EnableRoiResize && cursor.Value.BottomBorder(currentMouseX, currentMouseY))
                            {
                                Cursor = Cursors.SizeNS;
                                rectFound = true;
                                break;
                            }
                        }
                        if (!rectFound)
                        {
                            Cursor = Cursors.Default;
                        }
                    }
                }
                // This runs after the sensor block, so when both modes are on it decides the
                // pointer shape, including resetting it to Default away from neurons.
                if (NeuronSelection != enNeuronSelection.Off)
                {
                    bool rectFound = false;
                    foreach (int neuron in neuronLocations.Keys)
                    {
                        if (neuronLocations[neuron].Inside(currentMouseX, currentMouseY))
                        {
                            Cursor = Cursors.Hand;
                            rectFound = true;
                            break;
                        }
                    }
                    if (!rectFound)
                    {
                        Cursor = Cursors.Default;
                    }
                }
            // Reports the 1-based sensor column and row under the clamped pointer on every move.
            Point sensorColRow = GetSensorPosition(new Point(currentMouseX, currentMouseY));
            EvtMousePosition?.Invoke(new MousePositionEventArgs(sensorColRow));
        }

        /// <summary>
        /// Commits the gesture prepared by OnMouseDown and OnMouseMove to the store, then clears
        /// every gesture flag and the rubber band.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (SensorSelection == enSensorSelection.Off)
            {
                return;
            }
            if (newRoi)
            {
                // With single-site selection, the store's ROIs are removed before the new one is
                // added.
                if (SiteSelection == enSiteSelection.Single)
                {
                    Settings.RemoveRois(true);
                }
                switch (SensorSelection)
                {
                    case enSensorSelection.Single:
                        // The ROI is the single sensor under the pointer: with 4-pixel sensors, a
                        // release at x 10 gives Left 1 + 10/4 = 3 and Width 1.
                        Settings.AddRoi(Pixel2Sensor(new Roi(e.X, e.Y, sensorSize.Width, sensorSize.Height)), true);
                        break;
                    case enSensorSelection.Multiple:
                        // In Multiple mode, a press and release without moving still adds a
                        // one-sensor ROI, since OnMouseDown made the band one sensor large.
                        Settings.AddRoi(GetRubberBandSensorRegion(), true);
                        break;
                }
            }
            if (selectRoi)
            {
                // A moved cursor writes its new sensor region into the store; a cursor clicked
                // without moving is removed from the store, so a click toggles an ROI off.
                if (moveRoi)
                {
                    Roi sensorRegion = Pixel2Sensor(roiCursors[SelectedRoiCursorID].PixelRegion);
                    Settings.GetRoi(SelectedRoiCursorID).SensorRegion = sensorRegion;
                    EvtRoiCursorPos?.Invoke(new RoiCursorEventArgs(SelectedRoiCursorID, sensorRegion));
                }
                else
                {
                    Settings.RemoveRoi(SelectedRoiCursorID);
                }
            }
            else if (selectRoiBorder)
            {
                // A border drag writes the resized sensor region back to the store and reports it.
                Roi sensorRegion = Pixel2Sensor(roiCursors[SelectedRoiCursorID].PixelRegion);
                Settings.GetRoi(SelectedRoiCursorID).SensorRegion = sensorRegion;
                EvtROICursorSize?.Invoke(new RoiCursorEventArgs(SelectedRoiCursorID, sensorRegion));
            }
            Cursor = Cursors.Default;
            newRoi = false;
            selectRoi = false;
            selectRoiBorder = false;
            moveRoi = false;
            mouseDown = false;
            drawRubberBand = false;
            base.OnMouseUp(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Sensor positions start at 1, so (0, 0) tells listeners the pointer is outside the
            // map.
            EvtMousePosition?.Invoke(new MousePositionEventArgs(new Point(0, 0)));
        }
        #endregion ReactonMouseEvents

        #region Coordinate transformation
        /// <summary>
        /// Sensor coordinates are 1-based, so Left and Top lose one sensor: with 4-pixel sensors,
        /// sensor (3, 2) of size 2×1 maps to pixels (8, 4) sized 8×4.
        /// </summary>
        Roi Sensor2Pixel(Roi region)
        {
            Roi pixelRegion = new Roi
            {
                Left = region.Left * sensorSize.Width - sensorSize.Width, //Adjust for one sensor per ROI
                Top = region.Top * sensorSize.Height - sensorSize.Height, //Adjust for one sensor per ROI
                Width = region.Width * sensorSize.Width,
                Height = region.Height * sensorSize.Height,
            };
            return pixelRegion;
        }
        /// <summary>
        /// Inverse of Sensor2Pixel using integer division, so pixel values inside a sensor round
        /// down to it: pixel Left 10 with 4-pixel sensors gives sensor 1 + 2 = 3, and a 10-pixel
        /// width gives 2 sensors.
        /// </summary>
        Roi Pixel2Sensor(Roi pixelRegion)
        {
            Roi sensorRegion = new Roi
            {
                Left = 1 + pixelRegion.Left / sensorSize.Width,
                Top = 1 + pixelRegion.Top / sensorSize.Height,
                Width = pixelRegion.Width / sensorSize.Width,
                Height = pixelRegion.Height / sensorSize.Height,
            };
            return sensorRegion;
        }
        /// <summary>
        /// Same 1-based mapping as Pixel2Sensor for a single point; X is the column and Y the row.
        /// </summary>
        Point GetSensorPosition (Point pixel)
        {
            Point sensorRowCol = new Point
            {
                X = 1 + pixel.X / sensorSize.Width,
                Y = 1 + pixel.Y / sensorSize.Height,
            };
            return sensorRowCol;
        }

        /// <summary>
        /// Normalizes the band's two corners to a top-left origin and positive size before
        /// converting. With 4-pixel sensors, origin (8, 4) and corner (20, 12) give pixels (8, 4,
        /// 12, 8), which become sensor region Left 3, Top 2, Width 3, Height 2.
        /// </summary>
        Roi GetRubberBandSensorRegion()
        {
            int nx = 0;
            int ny = 0;
            int nw = Math.Abs(rubberBandOrigin.X - rubberBandCurrent.X);
            int nh = Math.Abs(rubberBandOrigin.Y - rubberBandCurrent.Y);
            if (rubberBandOrigin.X < rubberBandCurrent.X)
            {
                nx = rubberBandOrigin.X;
            }
            else
            {
                nx = rubberBandCurrent.X;
            }
            if (rubberBandOrigin.Y < rubberBandCurrent.Y)
            {
                ny = rubberBandOrigin.Y;
            }
            else
            {
                ny = rubberBandCurrent.Y;
            }
            return Pixel2Sensor(new Roi(nx, ny, nw, nh));
        }
        /// <summary>
        /// Picks a square sensor size from the panel's shorter side: the height divided by the chip
        /// region's height when the panel is wider than tall, otherwise the width divided by its
        /// width, never below 2. A 400×300 panel with a 65-sensor-high region gives 300/65 = 4. The
        /// map is then rescaled and each cursor's pixel region rebuilt from the store's entry for
        /// its ID.
        /// </summary>
        void SizePlot()
        {
            if (Width > Height)
            {
                int value = Height / visibleChipRegion.Height;
                if (value < 2)
                {
                    value = 2;
                }
                sensorSize = new Size(value, value);
            }
            else
            {
                int value = Width / visibleChipRegion.Width;
                if (value < 2)
                {
                    value = 2;
                }
                sensorSize = new Size(value, value);
            }
            BackgroundImage = AdjustMap(sensorActivityMap, sensorSize);
            foreach (var cursor in roiCursors)
            {
                cursor.Value.PixelRegion = Sensor2Pixel(Settings.GetRoi(cursor.Value.ID).SensorRegion);
                cursor.Value.ParentSize = Size;
            }

        }
        #endregion
        /// <summary>
        /// Draws over the background map in this order: the rubber band as a dashed blue rectangle
        /// with normalized corners, then all cursors, then all axons before all somas so cell
        /// bodies lie on top of the connections.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            if (drawRubberBand)
            {
                Rectangle rubberBandRect = new Rectangle();
                Point p1 = rubberBandOrigin;
                Point p2 = rubberBandCurrent;

                if (p1.X < p2.X)
                {
                    rubberBandRect.X = p1.X;
                    rubberBandRect.Width = p2.X - p1.X;
                }
                else
                {
                    rubberBandRect.X = p2.X;
                    rubberBandRect.Width = p1.X - p2.X;
                }
                if (p1.Y < p2.Y)
                {
                    rubberBandRect.Y = p1.Y;
                    rubberBandRect.Height = p2.Y - p1.Y;
                }
                else
                {
                    rubberBandRect.Y = p2.Y;
                    rubberBandRect.Height = p1.Y - p2.Y;
                }

                Pen pen = new Pen(Color.Blue, 2);
                pen.DashStyle = DashStyle.Dash;
                g.DrawRectangle(pen, rubberBandRect);
                pen.Dispose();
            }
            foreach (var cursor in roiCursors.Values)
            {
                cursor.Paint(g);
            }
            foreach (var loc in neuronLocations.Values)
            {
                loc.PaintAxon(g, BackgroundImage.Size);
            }
            foreach (var loc in neuronLocations.Values)
            {
                loc.PaintSoma(g, BackgroundImage.Size);
            }
        }
        /// <summary>
        /// Resizing recomputes sensorSize, the map and every cursor's pixels through SizePlot.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SizePlot();
        }

        /// <summary>
        /// Renders a copy of the scaled map with cursors and neuron layouts in the same order as
        /// OnPaint, without the rubber band, and writes it to fileName in the given format; the
        /// copy and its Graphics are disposed afterwards.
        /// </summary>
        public void SaveImage (string fileName, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            Image img = (Image)BackgroundImage.Clone();
            Graphics g = Graphics.FromImage(img);
            foreach (var cursor in roiCursors.Values)
            {
                cursor.Paint(g);
            }
            foreach (var loc in neuronLocations.Values)
            {
                loc.PaintAxon(g,BackgroundImage.Size);
            }
            foreach (var loc in neuronLocations.Values)
            {
                loc.PaintSoma(g, BackgroundImage.Size);
            }
            img.Save(fileName, imageFormat);
            g.Dispose();
            img.Dispose();
        }

        /// <summary>
        /// Sent after ChipRegion changes, with the new region and the ROI store.
        /// </summary>
        public class ChipRegionEventArgs : EventArgs
        {
            public Roi Region { get; private set; }
            public SettingsRois SettingsRois { get; private set; }
            public ChipRegionEventArgs (Roi region, SettingsRois settingsRois)
            {
                Region = region;
                SettingsRois = settingsRois;
            }
        }

        /// <summary>
        /// Neuron ID taken from the layout dictionary key, and the one-sensor region where the
        /// click landed.
        /// </summary>
        public class NeuronSelectionEventArgs : EventArgs
        {
            public Int32 SourcID { get; private set; }

            public Roi SensorRegion { get; private set; }
            public NeuronSelectionEventArgs(Int32 sourceID, Roi sensorRegion)
            {
                SourcID = sourceID;
                SensorRegion = sensorRegion;
            }
        }


        /// <summary>
        /// ROI ID with a region in 1-based sensor coordinates; after the last cursor is removed,
        /// the ID is -1 with an empty Roi.
        /// </summary>
        public class RoiCursorEventArgs : EventArgs
        {
            public Int32 ID { get; private set; }
            public Roi SensorRegion { get; private set; }
            public RoiCursorEventArgs(Int32 id, Roi sensorRegion)
            {
                ID = id;
                SensorRegion = sensorRegion;
            }
        }

        /// <summary>
        /// Sensor column and row under the pointer, or (0, 0) once it leaves the panel.
        /// </summary>
        public class MousePositionEventArgs : EventArgs
        {
            public Point Position { get; private set; }
            public MousePositionEventArgs(Point position)
            {
                Position = position;
            }
        }
    }
}
