/*
 * Lets the user pick the family, order and cutoff frequency for a high-pass and a low-pass band,
 * using the choice lists supplied by a Filter object and sending each change straight back to it.
 * The constructor fills the six combo boxes from the Filter's lists, then selects the stored
 * configuration of each band through UpdateFilter while the initialize flag keeps the change
 * handlers silent. After that, any selection change in a band's row rebuilds that band's settings
 * from all three of its boxes and passes them to Filter.SetFilter. Set Permanent calls
 * SetFilterPermanent and closes the dialog, and it is disabled when the filter runs in simulation
 * mode.
 */
using System;
using System.Windows.Forms;

namespace Branelor.CMOS.Device
{
  public partial class DlgSetDeviceFilter : Form
  {
    #region Private fields
    /// <summary>
    /// Supplies every combo box item and receives every change the user makes; the caller passes it
    /// in.
    /// </summary>
    private Filter filter;
    /// <summary>
    /// True only during construction, so selecting the stored configuration raises
    /// SelectedIndexChanged without sending settings back to the filter.
    /// </summary>
    private bool initialize;
    #endregion Private fields

    #region Constructors
    public DlgSetDeviceFilter(Filter filter)
    {
      this.filter = filter;
      initialize = true;
      // The combo boxes must exist before the loops below add items to them.
      InitializeComponent();
      for (int i = 0; i < filter.LPFamily.Count; i++)
      {
        comboBoxLowPassFamily.Items.Add(filter.LPFamily[i]);
      }
      for (int i = 0; i < filter.LPOrders.Count; i++)
      {
        comboBoxLowPassOrder.Items.Add(filter.LPOrders[i]);
      }
      for (int i = 0; i < filter.LPCutOffFrequencies.Count; i++)
      {
        comboBoxLowPassCutoffFrequency.Items.Add(filter.LPCutOffFrequencies[i]);
      }

      for (int i = 0; i < filter.HPFamily.Count; i++)
      {
        comboBoxHighPassFamily.Items.Add(filter.HPFamily[i]);
      }
      for (int i = 0; i < filter.HPOrders.Count; i++)
      {
        comboBoxHighPassOrder.Items.Add(filter.HPOrders[i]);
      }
      for (int i = 0; i < filter.HPCutOffFrequencies.Count; i++)
      {
        comboBoxHighPassCutoffFrequency.Items.Add(filter.HPCutOffFrequencies[i]);
      }
      // Each call touches only the row of the band named in the configuration it is given, so both
      // bands need their own call.
      UpdateFilter(filter.GetFilterConfig(Usb.FilterBandEnumNet.FILTER_BAND_HIGH_PASS));
      UpdateFilter(filter.GetFilterConfig(Usb.FilterBandEnumNet.FILTER_BAND_LOW_PASS));
      if (filter.Mode == DeviceSettings.enDeviceMode.Simulation)
      {
        buttonSetPermanent.Enabled = false;
      }
      // Cleared last, so only later selection changes reach the handlers.
      initialize = false;
    }
    #endregion Constructors

    #region Public methods
    /// <summary>
    /// Enables or disables the filter panel
    /// </summary>
    /// <param name="enable"></param>
    public void Enable(bool enable)
    {
      // Lets callers on other threads use this method: Invoke runs it again on the UI thread,
      // where InvokeRequired is false and Enabled is set.
      if (InvokeRequired)
      {
        Invoke(new DelegateEnable(this.Enable), enable);
        return;
      }
      Enabled = enable;
    }
    #endregion Public methods

    #region Private methods
    private delegate void DelegateEnable(bool enable);

    /// <summary>
    /// Load the properties of the dialog from the device
    /// </summary>
    /// <param name="configuration"></param>
    private void UpdateFilter(Usb.CFilterPropertyNet configuration)
    {
      if (configuration.FilterBand == Usb.FilterBandEnumNet.FILTER_BAND_LOW_PASS)
      {
        // FindStringExact matches display text, so each item's ToString must equal the device
        // value's text; with no match it returns -1 and the selection is cleared.
        this.comboBoxLowPassFamily.SelectedIndex = comboBoxLowPassFamily.FindStringExact(configuration.FilterFamily.ToString());
        this.comboBoxLowPassOrder.SelectedIndex = comboBoxLowPassOrder.FindStringExact(configuration.Order.ToString());
        // CornerFrequency is scaled by 1000 and truncated to an int, so 1.5 becomes 1500, and that
        // value's text is looked up in the list.
        Filter.CutOffFrequency cutOffFrequency = new Filter.CutOffFrequency((int)(configuration.CornerFrequency * 1E3));
        this.comboBoxLowPassCutoffFrequency.SelectedIndex = this.comboBoxLowPassCutoffFrequency.FindStringExact(cutOffFrequency.ToString());
        // With no family, order and cutoff are disabled but the family box stays enabled, so a
        // family can still be chosen.
        if (configuration.FilterFamily == Usb.FilterFamilyEnumNet.FilterFamilyNoneNet)
        {
          comboBoxLowPassOrder.Enabled  = false;
          comboBoxLowPassCutoffFrequency.Enabled = false;
        }
        else
        {
          comboBoxLowPassOrder.Enabled  = true;
          comboBoxLowPassCutoffFrequency.Enabled = true;
        }
      }
      if (configuration.FilterBand == Usb.FilterBandEnumNet.FILTER_BAND_HIGH_PASS)
      {
        this.comboBoxHighPassFamily.SelectedIndex = comboBoxHighPassFamily.FindStringExact(configuration.FilterFamily.ToString());
        this.comboBoxHighPassOrder.SelectedIndex = comboBoxHighPassOrder.FindStringExact(configuration.Order.ToString());
        Filter.CutOffFrequency cutOffFrequency = new Filter.CutOffFrequency((int)(configuration.CornerFrequency * 1E3));
        this.comboBoxHighPassCutoffFrequency.SelectedIndex = this.comboBoxHighPassCutoffFrequency.FindStringExact(cutOffFrequency.ToString());
        // Unlike the low-pass row, no family here disables all three boxes, the family box
        // included.
        if (configuration.FilterFamily == Usb.FilterFamilyEnumNet.FilterFamilyNoneNet)
        {
          comboBoxHighPassFamily.Enabled = false;
          comboBoxHighPassOrder.Enabled = false;
          comboBoxHighPassCutoffFrequency.Enabled = false;
        }
        else
        {
          comboBoxHighPassFamily.Enabled = true;
          comboBoxHighPassOrder.Enabled = true;
          comboBoxHighPassCutoffFrequency.Enabled = true;
        }
        // A zero cutoff overrides the family check: family and order are locked while cutoff stays
        // open, matching the state OnHighPassChanged sets.
        if (cutOffFrequency.Frequency == 0)
        {
          comboBoxHighPassFamily.Enabled = false;
          comboBoxHighPassOrder.Enabled = false;
          comboBoxHighPassCutoffFrequency.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Handle the event when the user changed the low-pass filter settings
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnLowPassChanged(object sender, EventArgs e)
    {
      if (initialize == false)
      {
        // All three boxes are read even when only one changed, because SetFilter takes the whole
        // band setting at once.
        Usb.FilterFamilyEnumNet filterFamily = (Usb.FilterFamilyEnumNet)comboBoxLowPassFamily.SelectedItem;
        Usb.FilterBandEnumNet filterBand = Usb.FilterBandEnumNet.FILTER_BAND_LOW_PASS;
        Filter.CutOffFrequency cutoffFrequency = (Filter.CutOffFrequency)comboBoxLowPassCutoffFrequency.SelectedItem;
        int order = (int)comboBoxLowPassOrder.SelectedItem;
        filter.SetFilter(filterFamily, filterBand, cutoffFrequency, order);
      }
    }

    /// <summary>
    /// Handle the event when the user changed the high-pass filter settings
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnHighPassChanged(object sender, EventArgs e)
    {
      if (initialize == false)
      {
        Usb.FilterFamilyEnumNet filterFamily = (Usb.FilterFamilyEnumNet)comboBoxHighPassFamily.SelectedItem;
        Usb.FilterBandEnumNet filterBand = Usb.FilterBandEnumNet.FILTER_BAND_HIGH_PASS;
        Filter.CutOffFrequency cutoffFrequency = (Filter.CutOffFrequency)comboBoxHighPassCutoffFrequency.SelectedItem;
        int order = (int)comboBoxHighPassOrder.SelectedItem;
        filter.SetFilter(filterFamily, filterBand, cutoffFrequency, order);
        // After a zero cutoff is chosen, only the cutoff box stays usable until a non-zero value
        // turns family and order back on.
        if (cutoffFrequency.Frequency == 0)
        {
          comboBoxHighPassFamily.Enabled = false;
          comboBoxHighPassOrder.Enabled = false;
          comboBoxHighPassCutoffFrequency.Enabled = true;
        }
        else
        {
          comboBoxHighPassFamily.Enabled = true;
          comboBoxHighPassOrder.Enabled = true;
          comboBoxHighPassCutoffFrequency.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Handle the event when the user clicked the close button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnButtonCloseClick(object sender, EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Handle the event when the user clicked the button set permanent 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnButtonSetPermanentClick(object sender, EventArgs e)
    {
      // Makes the current settings permanent on the filter, then closes the dialog.
      filter.SetFilterPermanent();
      this.Close();
    }
    #endregion Private methods
  }
}
