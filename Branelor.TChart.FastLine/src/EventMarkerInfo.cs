using System;
using System.Drawing;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// Display informations about the event marker.
    /// </summary>
    public class EventMarkerInfo
    {
        /// <summary>
        /// Gets the displays marker identifier.
        /// </summary>
        public int DisplayMarkerID { get; private set; }

        /// <summary>
        /// Gets the stream GUID.
        /// </summary>
        public Guid StreamID { get; private set; }

        /// <summary>
        /// Gets the event identifier.
        /// </summary>
        public int EventID { get; private set; }

        /// <summary>
        /// Gets or sets the display marker color.
        /// </summary>
        public Color DisplayMarkerColor { get; set; }

        /// <summary>
        /// Gets or sets the display pointer style.
        /// </summary>
        public MarkerTool.enPointerStyle DisplayPointerStyle { get; set; }

        /// <summary>
        /// Gets or sets the display pointer size.
        /// </summary>
        public Size DisplayPointerSize { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventMarkerInfo"/> class.
        /// </summary>
        /// <param name="displayMarkerID">The display marker identifier.</param>
        /// <param name="streamID">The stream identifier.</param>
        /// <param name="eventID">The event identifier.</param>
        public EventMarkerInfo(int displayMarkerID, Guid streamID, int eventID)
        {
            DisplayMarkerID = displayMarkerID;
            StreamID = streamID;
            EventID = eventID;

            //some default values
            DisplayMarkerColor = Color.Red;
            DisplayPointerStyle = MarkerTool.enPointerStyle.Diamond;
            DisplayPointerSize = new Size(3, 3);

        }

    }
}
