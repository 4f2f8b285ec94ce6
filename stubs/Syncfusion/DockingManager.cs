// Stand-in for Syncfusion's DockingManager (Syncfusion.Windows.Forms.Tools), which can't be had here.
// It places each docked control so it is visible: the first one docked into the host control fills it,
// later ones are docked at the host's edges (Top/Bottom/Left/Right) outside the earlier ones, and
// Tabbed ones become tab pages, with their dock labels, beside their host; a control shows in one tab at
// most, and leaves its tab when its docking is disabled.
// Floating, dragging and saving the layout are not rebuilt.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
  public enum DockingStyle { Top, Bottom, Left, Right, Fill, Tabbed }

  public class DockActivationChangedEventArgs : EventArgs
  {
    public DockActivationChangedEventArgs(Control control)
    {
      Control = control;
    }

    public Control Control { get; private set; }
  }

  public delegate void DockActivationChangedEventHandler(object sender, DockActivationChangedEventArgs arg);

  public class DockingManager : Component
  {
    readonly Dictionary<Control, string> labels = new Dictionary<Control, string>();
    readonly Dictionary<Control, TabPage> pages = new Dictionary<Control, TabPage>();
    readonly HashSet<Control> hidden = new HashSet<Control>();
    bool hostFilled;

    public DockingManager()
    {
    }

    public DockingManager(IContainer container)
    {
      container.Add(this);
    }

    public ContainerControl HostControl { get; set; }

    public event DockActivationChangedEventHandler DockControlActivated;

    public void SetEnableDocking(Control control, bool enable)
    {
      if (!labels.ContainsKey(control))
        labels[control] = control.Text;
      TabPage page;
      if (!enable && pages.TryGetValue(control, out page))
      {
        // the control leaves the manager, and its tab goes with it
        if (page.Parent is TabControl)
          ((TabControl)page.Parent).TabPages.Remove(page);
        pages.Remove(control);
        labels.Remove(control);
      }
    }

    public void SetDockLabel(Control control, string label)
    {
      labels[control] = label;
      TabPage page;
      if (pages.TryGetValue(control, out page))
        page.Text = label;
    }

    public void SetCloseButtonVisibility(Control control, bool visible)
    {
    }

    public void SetDockVisibility(Control control, bool visible)
    {
      if (visible)
        hidden.Remove(control);
      else
        hidden.Add(control);
      TabPage page;
      if (!visible && pages.TryGetValue(control, out page) && page.Parent is TabControl)
        ((TabControl)page.Parent).TabPages.Remove(page);
      control.Visible = visible;
    }

    /// <summary>
    /// Docks control beside host, or as a tab beside it.
    /// </summary>
    public void DockControl(Control control, Control host, DockingStyle style, int size)
    {
      if (!labels.ContainsKey(control))
        labels[control] = control.Text;
      if (style == DockingStyle.Tabbed)
      {
        TabPage hostPage;
        TabControl tabs;
        if (pages.TryGetValue(host, out hostPage))
          tabs = (TabControl)hostPage.Parent;
        else
        {
          tabs = new TabControl { Dock = host.Dock, Size = host.Size };
          Control parent = host.Parent;
          int index = parent.Controls.GetChildIndex(host);
          parent.Controls.Add(tabs);
          parent.Controls.SetChildIndex(tabs, index);
          AddPage(tabs, host);
        }
        AddPage(tabs, control);
        return;
      }

      Control container = host;
      if (host != HostControl)
      {
        TabPage hostPage;
        Control outer = pages.TryGetValue(host, out hostPage) ? hostPage.Parent : host;
        container = outer.Parent;
      }
      // the first control docked into the host fills what the later ones, docked outside it, leave
      if (container == HostControl && !hostFilled)
      {
        hostFilled = true;
        control.Dock = DockStyle.Fill;
        container.Controls.Add(control);
        return;
      }
      control.Dock = style == DockingStyle.Top ? DockStyle.Top
        : style == DockingStyle.Bottom ? DockStyle.Bottom
        : style == DockingStyle.Left ? DockStyle.Left : DockStyle.Right;
      bool vertical = style == DockingStyle.Top || style == DockingStyle.Bottom;
      if (vertical)
        control.Height = size;
      else
        control.Width = size;
      container.Controls.Add(control);
      control.SendToBack();
      // the size keeps its share of the host when the host is resized (the main window maximized),
      // for the control or the tabs that later take its place
      double share = (double)size / (vertical ? container.Height : container.Width);
      container.Resize += (sender, e) =>
      {
        TabPage page;
        Control docked = pages.TryGetValue(control, out page) && page.Parent != null ? page.Parent : control;
        if (vertical)
          docked.Height = (int)(container.Height * share);
        else
          docked.Width = (int)(container.Width * share);
      };
    }

    void AddPage(TabControl tabs, Control control)
    {
      // a control docked again leaves its former tab: no control shows twice
      TabPage old;
      if (pages.TryGetValue(control, out old) && old.Parent is TabControl)
        ((TabControl)old.Parent).TabPages.Remove(old);
      var page = new TabPage(labels.ContainsKey(control) ? labels[control] : control.Text);
      control.Dock = DockStyle.Fill;
      page.Controls.Add(control);
      if (!hidden.Contains(control))
        tabs.TabPages.Add(page);
      pages[control] = page;
    }

    public void ActivateControl(Control control)
    {
      TabPage page;
      if (pages.TryGetValue(control, out page) && page.Parent is TabControl)
        ((TabControl)page.Parent).SelectedTab = page;
      DockControlActivated?.Invoke(this, new DockActivationChangedEventArgs(control));
    }

    public void SetTabPosition(Control control, int position)
    {
      TabPage page;
      if (pages.TryGetValue(control, out page) && page.Parent is TabControl && ((TabControl)page.Parent).TabPages.IndexOf(page) != position)
      {
        var tabs = (TabControl)page.Parent;
        tabs.TabPages.Remove(page);
        tabs.TabPages.Insert(Math.Min(position, tabs.TabPages.Count), page);
      }
    }

    public void LockHostFormUpdate()
    {
      HostControl?.SuspendLayout();
    }

    public void UnlockHostFormUpdate()
    {
      HostControl?.ResumeLayout();
    }

    public void LockDockPanelsUpdate()
    {
    }

    public void UnlockDockPanelsUpdate()
    {
    }
  }
}
