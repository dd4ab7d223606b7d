/*
 * Builds the annotation command set and toolbar, sends their command events to the owning
 * Annotations object and its List, and keeps each command's enabled, checked and selected state in
 * step with the current selection. The constructor sets up commands before the toolbar, and
 * SerializeState may swap in a loaded toolbar and take over its commands. AttachToContainer docks
 * the bar and refreshes states, and DetachFromContainer undoes that. AddToolBarCommand adds a
 * checkbox entry that ToggleToolBarVisible flips. Color swatches and border samples are
 * owner-drawn, and drawing a swatch or showing the context menu needs an attached container.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Resources;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
  // Create or modify Commands and User Interface elements
  internal class AnnotationToolbarController
  {
    /// <summary>
    /// ID of the command in the container's collection whose SubCommands receive the toolbar
    /// visibility entry.
    /// </summary>
    private const int ToolBarsCommandID = 29478;
    private const int LastCommandID = 26112;
    private const int ContextMenuID = 28;
    /// <summary>
    /// Notification kinds compared with e.nNotify: 0 means execute and 1 means measure.
    /// </summary>
    private const CommandEventNotify NotifyExecute = 0;
    private const CommandEventNotify NotifyMeasure = (CommandEventNotify) 1;
    private const CommandStyles CheckBoxStyle = (CommandStyles) 1;
    private const BarEvent UpdateBarEvent = (BarEvent) 2;

    private ToolBar m_ToolBar;
    private CommandCollection m_Commands;
    private Annotations m_Owner;
    private IContainerX m_Container;
    private int m_nBarID;
    /// <summary>
    /// The index is the sub-item of FirstCommand, so e.nID2 picks the type to create.
    /// UpdateCommandStates maps the current type back to FirstCommand+index, so this order must
    /// follow the command IDs after FirstCommand.
    /// </summary>
    private Type [] m_oTypes;

    public AnnotationToolbarController(Annotations owner)
    {
      m_oTypes = new Type[]{ null, typeof(AnnotationRectangle), typeof(AnnotationCircle), 
        typeof(AnnotationArrow), typeof(AnnotationArc), typeof(AnnotationPicture),
        typeof(AnnotationText), typeof(AnnotationBalloon), typeof(AnnotationPolygon), };
      // The owner must be set before InitCommandCollection, because InitCommands reads the owner's
      // resource set.
      m_Owner = owner;
      InitCommandCollection();
      m_nBarID = 0;
    }
    internal ToolBar GetToolBar()
    {
      return m_ToolBar;
    }
    internal CommandCollection GetCommands()
    {
      return m_Commands;
    }

    internal void SerializeState (bool fWrite, IPersistBase pb)
    {
      CommandCollection oldCmd;
      // Serialize is called in both directions: on write it stores the toolbar and the method
      // returns, and on read it may return a different toolbar or null.
      m_ToolBar = (ToolBar) pb.Serialize("ToolBar", m_ToolBar, null, 0);

      if (fWrite)
        return;
      if (m_ToolBar == null)
        return;

      // A loaded toolbar with no items takes over its own command collection and has its buttons
      // rebuilt. A toolbar that already has items keeps the current m_Commands.
      if (!((IToolBar) m_ToolBar).HasItems)
        {
          oldCmd = m_Commands;
          m_Commands = m_ToolBar.Commands;
          if (m_Commands != null)
            {
              // When bit 0 of pb.Flags is set and the collection is the same object as before,
              // InitCommands is skipped, so its handlers are not subscribed a second time.
              if (((int) pb.Flags & 1) == 0 || oldCmd != m_Commands)
                InitCommands();
            }
          InitToolbar();
        }
      m_ToolBar.VisibleChanged += new EventHandler(ChangeUI);
    }
    internal void ReleaseResources()
    {
      // Detaching comes first because it still uses the container's commands and the bar. The
      // command collection is disposed only afterwards.
      DetachFromContainer();
      if (m_Commands != null)
        m_Commands.Dispose();
    }
    /// <summary>
    /// Commands are initialized before the toolbar is created and bound to them. The toolbar starts
    /// hidden, and ChangeUI sets EnableUI when it is first shown.
    /// </summary>
    private void InitCommandCollection()
    {
      m_Commands = new CommandCollection();
      InitCommands();
      m_ToolBar = new ToolBar();
      ((IToolBar) m_ToolBar).Commands = m_Commands;
      InitToolbar();
      m_ToolBar.Visible = false;
      m_ToolBar.VisibleChanged += new EventHandler(ChangeUI);
    }
    private	void ChangeUI(object s, EventArgs e)
    {
      // This only turns EnableUI on; hiding the toolbar never turns it off.
      if (m_ToolBar.Visible)
        m_Owner.EnableUI = true;
    }
    private void InitCommands()
    {
      ((ICommandCollection) m_Commands).CommandEvent += new CommandEventHandler(OnCommandEvent);

      ResourceSet rmSrc = m_Owner.GetResourceSet("Commands", null);
      ICommandCollection cc = m_Commands;
      // During construction m_Container is still null, so null is passed as the link host. The
      // "as" cast also yields null for a container that is not an ILinkHost.
      cc.Init(rmSrc, 16, (int) AnnCommandID.FirstCommand, LastCommandID, LastCommandID-1, m_Container as ILinkHost);
      cc.DrawItem += new DrawItemCmdEventHandler(DrawCommandItem);
      cc.MeasureItem += new MeasureItemCmdEventHandler(MeasureCommandItem);
      cc.Interactive = false;
    }
    private void InitToolbar()
    {
      // The -1 entries sit between groups of related commands in the toolbar layout.
      int[] anCmd = new int[] {
                                (int) AnnCommandID.FirstCommand,
                                (int) AnnCommandID.NewRectangle, (int) AnnCommandID.NewCircle,
                                (int) AnnCommandID.NewArrow, (int) AnnCommandID.NewArc,
                                (int) AnnCommandID.NewPicture, (int) AnnCommandID.NewText,
                                (int) AnnCommandID.NewBalloon, (int) AnnCommandID.NewPolygon,
                                -1, 
                                (int) AnnCommandID.FillColor, (int) AnnCommandID.BorderColor,
                                -1, 
                                (int) AnnCommandID.Copy, (int) AnnCommandID.Paste,
                                -1, 
                                (int) AnnCommandID.BringToFront, (int) AnnCommandID.SendToBack,
                                -1, 
                                (int) AnnCommandID.Group, (int) AnnCommandID.Ungroup,
                                -1, 
                                (int) AnnCommandID.FlipVertical, (int) AnnCommandID.FlipHorizontal, 
                                (int) AnnCommandID.RotateRight, (int) AnnCommandID.RotateLeft, 
      };

      ((IToolBar) m_ToolBar).Init(anCmd);
    }
    // Commands -> Toolbars menu
    internal void AddToolBarCommand(CommandCollection cc)
    {
      ICommandCollection commands = cc;
      // One ID is reserved in the given collection. A non-zero m_nBarID then marks that the toggle
      // entry exists, and AttachToContainer relies on this.
      m_nBarID = commands.ReserveCommands(1);
      Command cmd = new Command(m_nBarID);
      cc.Add(cmd);
      cmd.Text = m_Owner.GetLocalizedString("Toolbar");
      cmd.Style = CheckBoxStyle;
      cmd.ImageIndex = -1;
      cmd.Checked = m_ToolBar.Visible;
      Command parent = cc[ToolBarsCommandID];
      parent.SubCommands.Add(m_nBarID);
      // The handler sees every event of this collection and filters on m_nBarID itself.
      commands.CommandEvent += new CommandEventHandler(ToggleToolBarVisible);
    }
    internal void AttachToContainer(IContainerX container)
    {
      // When DelayedInit reports true, the bar gets the update event before it is docked.
      if (((ICommandCollection) m_Commands).DelayedInit(true))
        ((IDockableBar) m_ToolBar).BarEvent(UpdateBarEvent, null);

      m_Container = container;
      m_Container.AddBar(m_ToolBar as IDockableBar, false);
      // m_nBarID is zero until AddToolBarCommand runs, so the checkbox is synced only if it
      // exists.
      if (m_nBarID != 0)
        container.Commands[m_nBarID].Checked = m_ToolBar.Visible;
      
      UpdateCommandStates();
    }
    internal void DetachFromContainer()
    {
      // Without an attached container the method does nothing, so calls after the first are
      // no-ops.
      if (m_Container == null)
        return;
      Command ct;
      ICommandCollection cc;
      CommandCollection cmds = m_Container.Commands;
      cc = cmds;
      // The previous flag is restored after the menu entry and the bar are removed.
      bool fDirty = cc.IgnoreDirty; // avoid dirty in lock document
      cc.IgnoreDirty = true;
      ct = cmds[ToolBarsCommandID];
      // IndexOf returns a negative value when the entry is not in the submenu, and then nothing is
      // removed.
      int nFound = ct.SubCommands.IndexOf(m_nBarID);
      if (nFound >= 0)
        ct.SubCommands.RemoveAt(nFound);
      m_Container.RemoveBar(m_ToolBar as IDockableBar);
      cc.IgnoreDirty = fDirty;
      m_Container = null;
      // Removing a new delegate instance works because delegates compare equal by target and
      // method.
      cc.CommandEvent -= new CommandEventHandler(ToggleToolBarVisible);
      m_nBarID = 0;
    }
    internal void ToggleToolBarVisible(object source, CommandsEventArgs e)
    {
      // Other notifications and other command IDs also arrive here and are ignored.
      if (e.nNotify != NotifyExecute || e.nID != m_nBarID)
        return;
      m_ToolBar.Visible = !m_ToolBar.Visible;
    }
    /// <summary>
    /// Returns true when OnCommandEvent should go on with built-in handling, and non-execute
    /// notifications always pass. A positive nID2 is added to the ID, so nID=FirstCommand with
    /// nID2=3 reports FirstCommand+3. IDs below FirstCommand go to OnUserCommand and stop here.
    /// Other IDs go to OnInternalCommand, and setting Handled stops them.
    /// </summary>
    private bool InternalNotify (CommandsEventArgs e)
    {
      if (e.nNotify != NotifyExecute)
        return true;
      int nIndex = e.nID;
      if (e.nID2 > 0)
        nIndex += e.nID2;
      AnnotationCommandEventArgs aca = new AnnotationCommandEventArgs(nIndex);
      if (e.nID < (int) AnnCommandID.FirstCommand)
        {
          m_Owner.OnUserCommand(aca);
          return false;
        }
      m_Owner.OnInternalCommand(aca);
      return !aca.Handled;
    }
    private void OnCommandEvent(object sender, CommandsEventArgs e)
    {
      // A null sender skips InternalNotify, so built-in handling runs without raising the owner's
      // command events.
      if (sender != null && !InternalNotify(e))
        return;
      switch (e.nID)
        {
          case (int) AnnCommandID.FirstCommand:
            // nID2 must be 0 to 8, or the array access throws.
            m_Owner.List.AnnotationType = m_oTypes[e.nID2];
            return;
          case (int) AnnCommandID.FillColor:
          case (int) AnnCommandID.BorderColor:
            // For other notification kinds the color commands do nothing.
            if (e.nNotify == NotifyExecute)
              m_Owner.List.SetPaletteColor(e.nID2, e.nID == (int) AnnCommandID.FillColor);
            return;
          case (int) AnnCommandID.Cut:
            m_Owner.List.CopySelection();
            m_Owner.List.DeleteSelection();
            m_Owner.OnSelectionDeleted(EventArgs.Empty);
            UpdateCommandStates();
            return;
          case (int) AnnCommandID.Copy:
            m_Owner.List.CopySelection();
            UpdateCommandStates();
            // Called after copying so the Paste command's enabled state reflects the new clipboard
            // content; the result is ignored.
            PasteOK();
            return;
          case (int) AnnCommandID.Paste:
            // PasteOK also disables Paste when the clipboard holds no StreamRewinder data.
            if (!PasteOK())
              return;
            m_Owner.List.PasteSelection();
            m_Owner.OnSelectionChanged(EventArgs.Empty);
            UpdateCommandStates();
            return;
          case (int) AnnCommandID.Delete:
            m_Owner.List.DeleteSelection();
            m_Owner.OnSelectionDeleted(EventArgs.Empty);
            UpdateCommandStates();
            return;
          case (int) AnnCommandID.Ungroup:
            m_Owner.List.UngroupSelection();
            m_Owner.OnSelectionChanged(EventArgs.Empty);
            UpdateCommandStates();
            return;
          case (int) AnnCommandID.Group:
            m_Owner.List.GroupSelection();
            m_Owner.OnSelectionChanged(EventArgs.Empty);
            UpdateCommandStates();
            return;
          case (int) AnnCommandID.BringToFront:
            m_Owner.List.BringSelectionToFront();
            return;
          case (int) AnnCommandID.SendToBack:
            m_Owner.List.SendSelectionToBack();
            return;
          case (int) AnnCommandID.FlipHorizontal:
            // ClearSelection(true) before and ClearSelection(false) after bracket the geometry change, so both
            // the old and new areas are repainted.
            m_Owner.List.ClearSelection(true);
            // FlipHorizontal passes true and FlipVertical passes false. RotateRight and RotateLeft
            // pass true and false to UpdateAtPoint in the same way.
            m_Owner.List.Selection.UpdateState(true, -1);
            m_Owner.List.ClearSelection(false);
            return;
          case (int) AnnCommandID.FlipVertical:
            m_Owner.List.ClearSelection(true);
            m_Owner.List.Selection.UpdateState(false, -1);
            m_Owner.List.ClearSelection(false);
            return;
          case (int) AnnCommandID.RotateRight:
            m_Owner.List.ClearSelection(true);
            m_Owner.List.Selection.UpdateAtPoint(true, Point.Empty);
            m_Owner.List.ClearSelection(false);
            return;
          case (int) AnnCommandID.RotateLeft:
            m_Owner.List.ClearSelection(true);
            m_Owner.List.Selection.UpdateAtPoint(false, Point.Empty);
            m_Owner.List.ClearSelection(false);
            return;
          case (int) AnnCommandID.Detach:
            // nID2 is cast to AttachMode. UpdateCommandStates checks Detach+AttachedPosition, so
            // sub-item order follows that enum.
            m_Owner.List.Selection.Attach((AttachMode) e.nID2);
            return;
          case (int) AnnCommandID.Lock:
            Rank enableRanks;
            // UpdateCommandStates checks Lock when some selected object lacks Rank1. If Lock is
            // checked, both ranks are restored; otherwise only Rank2 is kept. The states are then
            // recomputed.
            if (m_Commands[(int) AnnCommandID.Lock].Checked)
              enableRanks = Rank.Rank1 | Rank.Rank2;
            else
              enableRanks = Rank.Rank2;
            m_Owner.List.Selection.SetAttribute(StdAttr.Enable, 0, enableRanks);
            UpdateCommandStates();
            return;
          case (int) AnnCommandID.BorderWidth:
            if (e.nNotify == NotifyExecute)
              {
                // nID2 is zero-based, so sub-item 2 sets width 3. This matches DrawBorderSample's
                // SubIndex+1 and UpdateCommandStates' Width-1.
                m_Owner.List.Selection.SetAttribute(StdAttr.BorderWidth, 0, e.nID2 + 1);
                m_Owner.List.ClearSelection(true);
              }
            else if (e.nNotify == NotifyMeasure)
              e.size = new Size(5, 1);
            return;
          case (int) AnnCommandID.BorderStyle:
            if (e.nNotify == NotifyExecute)
              {
                // nID2 is cast directly to DashStyle, so the sub-item order follows that enum (0
                // is Solid, 1 is Dash).
                m_Owner.List.Selection.SetAttribute(StdAttr.BorderStyle, 0, (DashStyle) e.nID2);
                m_Owner.List.ClearSelection(true);
              }
            else if (e.nNotify == NotifyMeasure)
              e.size = new Size(5, 1);
            return;
          case (int) AnnCommandID.ChangeFont:
            AnnotationText atc;
            try {
              // If the first selected object is not an AnnotationText, the cast throws. That
              // exception, and any from the dialog, is swallowed by the catch.
              atc = (AnnotationText) m_Owner.List.Selection[0];
              FontDialog fd = new FontDialog();
              fd.ShowColor = true;
              fd.Color = atc.TextColor;
              fd.Font = atc.Font;
              if (fd.ShowDialog() == DialogResult.OK)
                {
                  atc.Font = fd.Font;
                  atc.TextColor = fd.Color;
                  atc.Refresh();
                }
            }
            catch 
            {
              // might be disposed, we can forget
              return;
            }
            return;
          case (int) AnnCommandID.LoadPicture:
            try	{
              AnnotationPicture ac;
              ac = (AnnotationPicture) m_Owner.List.Selection[0];
              OpenFileDialog ofd = new OpenFileDialog();
              ofd.Filter = m_Owner.GetLocalizedString("PictureFilter");
              if (ofd.ShowDialog() == DialogResult.OK)
                {
                  ac.Refresh();
                  Stream stream = ofd.OpenFile();
                  ac.LoadFromStream(stream);
                  // Mode 0 resizes the annotation to fit the loaded picture. The annotation is
                  // refreshed before and after loading.
                  if ((int) ac.Mode == 0)
                    ac.SizeToFit();
                  ac.Refresh();
                }
            } catch
            {
              return;
            }
            return;
        }
    }
    internal void MeasureCommandItem(object source, MeasureItemCmdEventArgs mievent)
    {
      AnnCommandID cmdID = (AnnCommandID) mievent.Index;
      switch (cmdID) 
        {
          case AnnCommandID.BorderWidth:
          case AnnCommandID.BorderStyle:
            // Only the border width and style items are widened to 90; others keep the measured
            // width.
            mievent.ItemWidth = 90;
            break;
          default:
            break;
        }
    }
  internal void DrawCommandItem(object source, DrawItemCmdEventArgs diEvent)
  {
    AnnCommandID cmdID = (AnnCommandID) diEvent.Index;
    switch (cmdID)
      {
        case AnnCommandID.FillColor:
        case AnnCommandID.BorderColor:
          DrawColorSwatch(diEvent, cmdID);
          break;
        case AnnCommandID.BorderWidth:
        case AnnCommandID.BorderStyle:
          DrawBorderSample(diEvent, cmdID);
          break;
      }
  }
  /// <summary>
  /// A negative SubIndex shows palette entry 0. For a 22x22 bounds in the combo edit area, the
  /// swatch becomes a strip at X+2, Y=17, 18 wide and 5 high. Otherwise Inflate(-3,-3) gives a
  /// 16x16 square.
  /// </summary>
  internal void DrawColorSwatch(DrawItemCmdEventArgs diEvent, AnnCommandID cmdID)
  {
    Rectangle rEdit = diEvent.Bounds;
    Color color;
    int nColor = diEvent.SubIndex;
    Color [] c_aColors = m_Container.GetPaletteColors();
      
    if (nColor < 0)
      color = c_aColors[0];
    else
      color = c_aColors[nColor];
    rEdit.Width = rEdit.Height;
    if ((diEvent.State & System.Windows.Forms.DrawItemState.ComboBoxEdit) != 0)
      {
        rEdit.X += 2;
        rEdit.Y = rEdit.Bottom - 5;
        rEdit.Width-=4;
        rEdit.Height = 5;
      } else
      rEdit.Inflate(-3,-3);
    Brush b = new SolidBrush(color);
    diEvent.Graphics.FillRectangle(b, rEdit);
    diEvent.Graphics.DrawRectangle(SystemPens.ControlDark, rEdit);
    b.Dispose();
  }
  internal void DrawBorderSample(DrawItemCmdEventArgs diEvent, AnnCommandID cmdID)
  {
    Rectangle rEdit;
    Pen pen;

    // A negative SubIndex draws no sample.
    if (diEvent.SubIndex < 0)
      return;

    rEdit = diEvent.Bounds;
    if ((diEvent.State & System.Windows.Forms.DrawItemState.ComboBoxEdit) != 0)
      rEdit.Width = rEdit.Height;

    // Width samples use a pen SubIndex+1 pixels wide. Style samples use a 2-pixel pen with
    // DashStyle equal to SubIndex.
    if (cmdID == AnnCommandID.BorderWidth)
      pen = new Pen(Color.Black, diEvent.SubIndex + 1);
    else
      {
        pen = new Pen(Color.Black, 2f);
        pen.DashStyle = (DashStyle) diEvent.SubIndex;
      }

    // The line runs across the vertical middle: Y=10 with Bottom=30 gives nY=20, inset 2 pixels
    // from each side.
    int nY = (rEdit.Y + rEdit.Bottom)/2;
    diEvent.Graphics.DrawLine(pen, rEdit.X+2, nY, rEdit.Right-2, nY);
    pen.Dispose();
  }
  /// <summary>
  /// The clipboard is read only while EnableUI is set. Any exception leaves the result false, and
  /// the Paste command's Enabled always follows the result.
  /// </summary>
  private bool PasteOK()
  {
    bool fPaste = false;
    try
      {
        if (m_Owner.EnableUI)
          fPaste = Clipboard.GetDataObject().GetDataPresent(typeof(StreamRewinder));
      }
    catch 
      {
      }
    m_Commands[(int) AnnCommandID.Paste].Enabled = fPaste;
    return fPaste;
  }
  internal void UpdateCommandStates()
  {
    bool fSelected;
    Rank e, eThis;
    Color colf, colb;
    Color [] colPalette;
    int nColor;

    // A null AnnotationType matches entry 0, which checks FirstCommand itself.
    int nFind = ((IList) m_oTypes).IndexOf(m_Owner.List.AnnotationType);
    if (nFind >= 0)
      m_Commands[(int) AnnCommandID.FirstCommand+nFind].Checked = true;

    // e starts with both ranks and is ANDed with each selected object's Enable attribute, leaving
    // only the ranks they share. For Rank1|Rank2 and Rank2, e becomes Rank2, so fSelected stays
    // true and Lock is checked. Any object without Rank2 clears fSelected.
    e = Rank.Rank1 | Rank.Rank2;
    fSelected = m_Owner.List.HasSelection();
    if (fSelected)
      {
        IEnumerator ie = m_Owner.List.Selection.GetEnumerator();

        try {
          while (ie.MoveNext())
            {
              AnnotationObject ao = (AnnotationObject) ie.Current;
              eThis = (Rank) ao.GetStdAttr(StdAttr.Enable, 0);
              e &= eThis;
              if ((eThis & Rank.Rank2) == 0)
                fSelected = false;
            }
        }
        finally 
          {
            IDisposable disposable = ie as IDisposable;
            if (disposable != null) 
              disposable.Dispose();
          }
      }

    // These ranges rely on the numeric order of AnnCommandID values.
    for (int i = (int) AnnCommandID.BringToFront; i <= (int) AnnCommandID.AttachElastic; i++)
      m_Commands[i].Enabled = fSelected;
    for (int i = (int) AnnCommandID.Delete; i <= (int) AnnCommandID.LoadPicture; i++)
      m_Commands[i].Enabled = fSelected;

    m_Commands[(int) AnnCommandID.Delete].Enabled = fSelected;
    m_Commands[(int) AnnCommandID.Cut].Enabled = fSelected;
    m_Commands[(int) AnnCommandID.Copy].Enabled = fSelected;
    // With nothing selected, e keeps both ranks, so the color commands stay enabled for setting
    // the list's default colors.
    bool fMulti = (e & Rank.Rank2) != 0;
    m_Commands[(int) AnnCommandID.FillColor].Enabled = fMulti;
    m_Commands[(int) AnnCommandID.BorderColor].Enabled = fMulti;

    bool fGroupable = m_Owner.List.IsMultiSelection();
    // The palettes are synced for no selection or a single group-free selection, from the first
    // selected object or the list defaults. Colors not found in the palette leave the selected
    // index unchanged.
    if (!fSelected || !fGroupable)
      {
        if (fSelected)
          {
            AnnotationObject ao = m_Owner.List.Selection[0];
            colf = ao.Color;
            colb = ao.Border.Color;
          }
        else
          {
            colf = m_Owner.List.FillColor;
            colb = m_Owner.List.BorderColor;
          }
        if (m_Container != null)
          {
            colPalette = m_Container.GetPaletteColors();
            nColor = Array.IndexOf(colPalette, colf);
            if (nColor >= 0)
              m_Commands[(int) AnnCommandID.FillColor].SubCommands.SelectedIndex = nColor;
            nColor = Array.IndexOf(colPalette, colb);
            if (nColor >= 0)
              m_Commands[(int) AnnCommandID.BorderColor].SubCommands.SelectedIndex = nColor;
          }
      }

    // The remaining states apply only to a selection whose objects all have Rank2.
    if (!fSelected)
      return;

    bool fGrouped = m_Owner.List.CanEditSelected();
    m_Commands[(int) AnnCommandID.Group].Enabled = fGroupable;
    m_Commands[(int) AnnCommandID.Ungroup].Enabled = fGrouped;
    m_Commands[(int) AnnCommandID.Group].Checked = fGrouped;
    m_Commands[(int) AnnCommandID.Lock].Checked = (e & Rank.Rank1) == 0;

    if (!fGroupable)
      {
        AnnotationObject ao = m_Owner.List.Selection[0]; 
        int nAttach = (int) ao.AttachedPosition;
        // AttachedPosition is an offset from Detach, matching how the Detach case casts nID2.
        m_Commands[(int) AnnCommandID.Detach+nAttach].Checked = true;
        m_Commands[(int) AnnCommandID.BorderWidth].SubCommands.SelectedIndex = ao.Border.Width-1;
        m_Commands[(int) AnnCommandID.BorderStyle].SubCommands.SelectedIndex = (int) ao.Border.Style;
        m_Commands[(int) AnnCommandID.ChangeFont].Enabled = ao is AnnotationText;
        m_Commands[(int) AnnCommandID.LoadPicture].Enabled = ao is AnnotationPicture;
      }

    ((ICommandCollection) m_Commands).OnCommandChange(null, -1, -1, -1, -1);
  }
    /// <summary>
    /// States are refreshed first so the menu matches the current selection. m_Container must be
    /// attached here, because its Window is read.
    /// </summary>
    internal void ShowContextMenu(Point pt, Mode mode)
    {
      UpdateCommandStates();
      ((ICommandCollection) m_Commands).ShowCommandMenu(null, ContextMenuID, m_Container.Window, pt, null, 0, null);
    }
  }
}
