// Stand-in for the DevComponents DotNetBar ribbon bars and their items, which no package registry
// serves. A RibbonBar lays its items out as plain Windows Forms controls (buttons, check boxes,
// labels, combo boxes); each item keeps its values and raises its own events with itself as sender.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public delegate void CheckBoxChangeEventHandler(object sender, CheckBoxChangeEventArgs e);

    public class CheckBoxChangeEventArgs : EventArgs { }

    /// <summary>The items of a bar or container, shown as controls in the host panel.</summary>
    public class SubItemsCollection : Collection<BaseItem>
    {
        private readonly Control host;

        internal SubItemsCollection(Control host)
        {
            this.host = host;
        }

        public void AddRange(BaseItem[] items)
        {
            foreach (BaseItem item in items)
                Add(item);
        }

        protected override void InsertItem(int index, BaseItem item)
        {
            base.InsertItem(index, item);
            item.Owner = this;
            host.Controls.Add(item.Control);
            host.Controls.SetChildIndex(item.Control, index);
        }

        protected override void RemoveItem(int index)
        {
            host.Controls.Remove(this[index].Control);
            this[index].Owner = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (BaseItem item in this)
            {
                host.Controls.Remove(item.Control);
                item.Owner = null;
            }
            base.ClearItems();
        }
    }

    /// <summary>An item of a bar: it keeps its values and shows them through one control.</summary>
    public abstract class BaseItem : Component
    {
        private Control control;
        private string text = "";
        private bool enabled = true;
        private bool visible = true;
        private string tooltip;
        private static readonly ToolTip Tips = new ToolTip();

        public event EventHandler Click;

        public string Name { get; set; }
        public bool BeginGroup { get; set; }
        /// <summary>
        /// Stretch is stored only and no item is widened, unlike DotNetBar, which stretches such an
        /// item to fill its container.
        /// </summary>
        public bool Stretch { get; set; }
        public object Tag { get; set; }
        internal SubItemsCollection Owner { get; set; }

        public virtual string Text
        {
            get { return text; }
            set { text = value ?? ""; Sync(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; Sync(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Sync(); }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; Sync(); }
        }

        /// <summary>The control that shows this item, made on first use.</summary>
        internal Control Control
        {
            get
            {
                if (control == null)
                {
                    control = CreateControl();
                    control.Click += (s, e) => OnClick(e);
                    if (BeginGroup)
                        control.Margin = new Padding(12, control.Margin.Top, control.Margin.Right, control.Margin.Bottom);
                    Sync();
                }
                return control;
            }
        }

        protected bool HasControl
        {
            get { return control != null; }
        }

        protected abstract Control CreateControl();

        /// <summary>Shows the item's values on its control once it exists.</summary>
        protected virtual void Sync()
        {
            if (control == null)
                return;
            control.Text = text;
            control.Enabled = enabled;
            control.Visible = visible;
            Tips.SetToolTip(control, tooltip);
        }

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }
    }

    public class ButtonItem : BaseItem
    {
        private Image image;
        private Image disabledImage;
        private bool isChecked;
        private eImagePosition imagePosition;
        private eButtonStyle buttonStyle;

        public Image Image { get { return image; } set { image = value; Sync(); } }
        public Image DisabledImage { get { return disabledImage; } set { disabledImage = value; Sync(); } }
        public bool Checked { get { return isChecked; } set { isChecked = value; Sync(); } }
        public eImagePosition ImagePosition { get { return imagePosition; } set { imagePosition = value; Sync(); } }
        /// <summary>
        /// ButtonStyle is stored and triggers Sync but does not change the button, unlike
        /// DotNetBar, where TextOnlyAlways hides the image.
        /// </summary>
        public eButtonStyle ButtonStyle { get { return buttonStyle; } set { buttonStyle = value; Sync(); } }
        public bool FontUnderline { get; set; }
        /// <summary>
        /// ImageFixedSize and FontUnderline are stored only; the image shows at its own size,
        /// unlike DotNetBar, which draws it at the fixed size.
        /// </summary>
        public Size ImageFixedSize { get; set; }
        public int SubItemsExpandWidth { get; set; }

        protected override Control CreateControl()
        {
            return new Button { AutoSize = true, FlatStyle = FlatStyle.Flat };
        }

        protected override void Sync()
        {
            base.Sync();
            if (!HasControl)
                return;
            var button = (Button)Control;
            button.Image = Enabled || disabledImage == null ? image : disabledImage;
            // Only Top changes the layout; Left, Right and Bottom all put the image before the
            // text, unlike DotNetBar, which places the image on the named side.
            button.TextImageRelation = imagePosition == eImagePosition.Top ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            button.BackColor = isChecked ? SystemColors.Highlight : SystemColors.Control;
            button.ForeColor = isChecked ? SystemColors.HighlightText : SystemColors.ControlText;
        }
    }

    /// <summary>A check box item; with the RadioButton style, checking it clears its radio siblings.</summary>
    public class CheckBoxItem : BaseItem
    {
        private bool isChecked;

        public event CheckBoxChangeEventHandler CheckedChanged;

        public eCheckBoxStyle CheckBoxStyle { get; set; }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                Sync();
                if (value && CheckBoxStyle == eCheckBoxStyle.RadioButton && Owner != null)
                    foreach (BaseItem sibling in Owner)
                    {
                        var radio = sibling as CheckBoxItem;
                        if (radio != null && radio != this && radio.CheckBoxStyle == eCheckBoxStyle.RadioButton)
                            radio.Checked = false;
                    }
                if (CheckedChanged != null)
                    CheckedChanged(this, new CheckBoxChangeEventArgs());
            }
        }

        public CheckState CheckState
        {
            get { return isChecked ? CheckState.Checked : CheckState.Unchecked; }
            // Indeterminate counts as checked and the getter never returns it, unlike DotNetBar's
            // CheckBoxItem, which can hold a third state.
            set { Checked = value != CheckState.Unchecked; }
        }

        protected override Control CreateControl()
        {
            ButtonBase box = CheckBoxStyle == eCheckBoxStyle.RadioButton
                ? (ButtonBase)new RadioButton { AutoCheck = false }
                : new CheckBox { AutoCheck = false };
            box.AutoSize = true;
            return box;
        }

        protected override void OnClick(EventArgs e)
        {
            Checked = CheckBoxStyle == eCheckBoxStyle.RadioButton || !Checked;
            base.OnClick(e);
        }

        protected override void Sync()
        {
            base.Sync();
            if (!HasControl)
                return;
            var radio = Control as RadioButton;
            if (radio != null)
                radio.Checked = isChecked;
            else
                ((CheckBox)Control).Checked = isChecked;
        }
    }

    public class LabelItem : BaseItem
    {
        protected override Control CreateControl()
        {
            return new Label { AutoSize = true, TextAlign = ContentAlignment.MiddleLeft };
        }
    }

    /// <summary>A drop-down list item with a caption.</summary>
    public class ComboBoxItem : BaseItem
    {
        private readonly ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public event EventHandler SelectedIndexChanged;

        public ComboBoxItem()
        {
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (SelectedIndexChanged != null)
                    SelectedIndexChanged(this, e);
            };
        }

        public string Caption { get; set; }
        public int ComboWidth { get { return combo.Width; } set { combo.Width = value; } }
        public int DropDownHeight { get { return combo.DropDownHeight; } set { combo.DropDownHeight = value; } }
        public int ItemHeight { get { return combo.ItemHeight; } set { combo.ItemHeight = value; } }
        public ComboBox.ObjectCollection Items { get { return combo.Items; } }
        public int SelectedIndex { get { return combo.SelectedIndex; } set { combo.SelectedIndex = value; } }
        public object SelectedItem { get { return combo.SelectedItem; } set { combo.SelectedItem = value; } }

        protected override Control CreateControl()
        {
            return combo;
        }

        protected override void Sync()
        {
            // The combo shows its selection, not the item's text.
            if (HasControl)
            {
                combo.Enabled = Enabled;
                combo.Visible = Visible;
            }
        }
    }

    /// <summary>A group of items laid out in a row or a column.</summary>
    public class ItemContainer : BaseItem
    {
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
        private eOrientation orientation;

        public ItemContainer()
        {
            SubItems = new SubItemsCollection(panel);
            BackgroundStyle = new ElementStyle();
        }

        public SubItemsCollection SubItems { get; private set; }
        public ElementStyle BackgroundStyle { get; private set; }
        public eVerticalItemsAlignment VerticalItemAlignment { get; set; }
        public Size MinimumSize { get { return panel.MinimumSize; } set { panel.MinimumSize = value; } }

        public eOrientation LayoutOrientation
        {
            get { return orientation; }
            set
            {
                orientation = value;
                panel.FlowDirection = value == eOrientation.Vertical ? FlowDirection.TopDown : FlowDirection.LeftToRight;
            }
        }

        protected override Control CreateControl()
        {
            return panel;
        }

        protected override void Sync()
        {
            if (HasControl)
            {
                panel.Enabled = Enabled;
                panel.Visible = Visible;
            }
        }
    }

    /// <summary>A group of items with its caption below them.</summary>
    public class RibbonBar : Panel
    {
        private readonly FlowLayoutPanel itemsPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
        private readonly Label title = new Label { Dock = DockStyle.Bottom, Height = 16, TextAlign = ContentAlignment.MiddleCenter };

        public RibbonBar()
        {
            Controls.Add(itemsPanel);
            Controls.Add(title);
            Items = new SubItemsCollection(itemsPanel);
            BackgroundStyle = new ElementStyle();
            BackgroundMouseOverStyle = new ElementStyle();
            TitleStyle = new ElementStyle();
            TitleStyleMouseOver = new ElementStyle();
        }

        public SubItemsCollection Items { get; private set; }
        public eDotNetBarStyle Style { get; set; }
        /// <summary>
        /// AutoOverflowEnabled is stored only; items that do not fit in the row are clipped, unlike
        /// DotNetBar, which folds them into an overflow button.
        /// </summary>
        public bool AutoOverflowEnabled { get; set; }
        public bool ContainerControlProcessDialogKey { get; set; }
        public string LicenseKey { get; set; }
        public eVerticalItemsAlignment VerticalItemAlignment { get; set; }
        public ElementStyle BackgroundStyle { get; private set; }
        public ElementStyle BackgroundMouseOverStyle { get; private set; }
        public ElementStyle TitleStyle { get; private set; }
        public ElementStyle TitleStyleMouseOver { get; private set; }

        public override string Text
        {
            get { return title.Text; }
            set { title.Text = value; }
        }
    }
}
