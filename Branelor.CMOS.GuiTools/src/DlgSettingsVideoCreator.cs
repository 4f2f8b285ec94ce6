/*
 * Edits a SettingsVideoCreator through combo boxes for resolution, frame rate and codec/format,
 * plus a timestamp check box. For each list it builds a dictionary from display string to value
 * and fills the combo box with its keys. Populate then selects the entries that match the current
 * settings, and each handler writes the new choice straight back. All inputs are disabled when the
 * dialog is opened during a recording.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using BranelorVideoCreator;

namespace Branelor.CMOS.GuiTools
{
    public partial class DlgSettingsVideoCreator : Form
    {
        #region Private members

        private readonly SettingsVideoCreator settings;

        private Dictionary<string, Size> resolutionDict;
        private Size[] possibleResolutions =
        {
            new Size(320, 240), new Size(640, 480), new Size(800, 600), new Size(1024, 768), new Size(1280, 1024)
        };

        private Dictionary<string, int> frameRateDict;
        private int[] possibleFrameRates =
        {
            10, 20, 24, 25, 40, 50
        };

        private Dictionary<string, Tuple<VideoCreatorSettings.enCodec, VideoCreatorSettings.enFormat>> codecFormatDict;

        #endregion

        public DlgSettingsVideoCreator(SettingsVideoCreator settings, bool isRecording)
        {
            this.settings = settings;
            // The controls must exist before the Initialize methods fill them. The dictionaries
            // must be built before Populate looks up keys in them.
            InitializeComponent();
            InitializeResolutions();
            InitializeFrameRates();
            InitializeCodecsAndFormats();
            // There is no mute flag here, so selecting the current values fires the change
            // handlers, which write the same values back into settings.
            Populate();
            EnableControls(!isRecording);
        }

        private void EnableControls(bool enable)
        {
            comboBoxCodecFormat.Enabled = enable;
            comboBoxFrameRate.Enabled = enable;
            comboBoxResolution.Enabled = enable;
            checkBoxIncludeTimestamp.Enabled = enable;
        }

        private void InitializeResolutions()
        {
            // The display string is the key, so a selected item's text can be looked up straight
            // back to its Size. ToDictionary throws on duplicate keys, and the listed sizes are
            // all distinct.
            resolutionDict = possibleResolutions.ToDictionary(MakeResolutionString, x => x);

            // Display resolutions
            comboBoxResolution.Items.Clear();
            foreach (string resolutionStr in resolutionDict.Keys)
            {
                comboBoxResolution.Items.Add(resolutionStr);
            }
        }

        private string MakeResolutionString(Size resolution)
        {
            // For example, 640 by 480 becomes "640 x 480". Populate and the handler rely on this
            // exact format.
            return resolution.Width.ToString() + " x " + resolution.Height.ToString();
        }

        private void InitializeFrameRates()
        {
            frameRateDict = possibleFrameRates.ToDictionary(MakeFrameRateString, x => x);

            // Display frame rates
            comboBoxFrameRate.Items.Clear();
            foreach (string frameRateString in frameRateDict.Keys)
            {
                comboBoxFrameRate.Items.Add(frameRateString);
            }
        }

        private string MakeFrameRateString(int frameRate)
        {
            // For example, 25 becomes "25 Hz".
            return frameRate.ToString() + " Hz";
        }

        private void InitializeCodecsAndFormats()
        {
            codecFormatDict = new Dictionary<string, Tuple<VideoCreatorSettings.enCodec, VideoCreatorSettings.enFormat>>();
            // Each combination is a (codec, format) tuple, and the tuple is stored as the
            // dictionary value.
            var combinations = CodecFormatChecker.GetWin7CompatibleCombinations();

            foreach (var combination in combinations)
            {
                string key = MakeCodecFormatString(combination.Item1, combination.Item2);
                // Add throws if two combinations produce the same display string.
                codecFormatDict.Add(key, combination);
            }
    
            // Display codecs and formats
            comboBoxCodecFormat.Items.Clear();
            foreach (string compFormat in codecFormatDict.Keys)
            {
                comboBoxCodecFormat.Items.Add(compFormat);
            }
        }

        private string MakeCodecFormatString(VideoCreatorSettings.enCodec codec, VideoCreatorSettings.enFormat format)
        {
            // The handler for this box splits on '&' and trims, so it expects this exact "codec &
            // format" shape.
            return codec.ToString() + " & " + format.ToString();
        }

        private void Populate()
        {
            // Resolution
            string resolutionString = MakeResolutionString(settings.FrameSize);
            PopulateComboBox(comboBoxResolution, resolutionDict, resolutionString);

            // Frame Rate
            string frameRateString = MakeFrameRateString(settings.OutputFrameRate);
            PopulateComboBox(comboBoxFrameRate, frameRateDict, frameRateString);

            // Codec & Format
            string codecFormatString = MakeCodecFormatString(settings.Codec, settings.Format);
            // The designer hides this box and its label, but it is still filled and selected from
            // the settings.
            PopulateComboBox(comboBoxCodecFormat, codecFormatDict, codecFormatString);

            // Include timestamp
            checkBoxIncludeTimestamp.Checked = settings.ShowTimestamp;
        }

        /// <summary>
        /// Selects the item only if it is one of the dictionary keys. A stored value outside the
        /// list, such as a frame rate of 30 ("30 Hz"), leaves the box unselected and the setting
        /// unchanged. The return value is not used by Populate.
        /// </summary>
        private bool PopulateComboBox<T>(ComboBox comboBox, IDictionary<string, T> dict, string item)
        {
            if (dict.ContainsKey(item))
            {
                comboBox.SelectedIndex = comboBox.FindStringExact(item);
                return true;
            }

            return false;
        }

        #region On UI event handlers
        private void OnComboBoxResolutionSelectedIndexChanged(object sender, EventArgs e)
        {
            settings.FrameSize = resolutionDict[comboBoxResolution.Text];
        }

        private void OnComboBoxFrameRateSelectedIndexChanged(object sender, EventArgs e)
        {
            settings.OutputFrameRate = frameRateDict[comboBoxFrameRate.Text];
        }

        private void OnComboBoxCodecFormatSelectedIndexChanged(object sender, EventArgs e)
        {
            // "A & B" splits into "A " and " B", and Trim gives the two enum names.
            string[] words = comboBoxCodecFormat.Text.Split('&');
            settings.Codec = (VideoCreatorSettings.enCodec)Enum.Parse(typeof(VideoCreatorSettings.enCodec), words[0].Trim());
            settings.Format = (VideoCreatorSettings.enFormat)Enum.Parse(typeof(VideoCreatorSettings.enFormat), words[1].Trim());
        }

        private void OnCheckBoxIncludeTimestampCheckedChanged(object sender, EventArgs e)
        {
            settings.ShowTimestamp = checkBoxIncludeTimestamp.Checked;
        }
        #endregion
    }
}
