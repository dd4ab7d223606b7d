// Stand-in for the DevComponents number editors and combo items, which no package registry serves:
// the editors are Windows Forms up-down boxes that carry the DotNetBar value types and ranges.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DevComponents.Editors
{
    /// <summary>An item of a ComboBoxEx; the list shows its Text.</summary>
    public class ComboItem
    {
        public string Text { get; set; } = "";
        public object Tag { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>The button that switches an editor to free text entry.</summary>
    public class InputButtonSettings
    {
        public bool Checked { get; set; }
        public eShortcut Shortcut { get; set; }
    }

    /// <summary>An up-down box over a range; a value outside the range is held at its nearest end.</summary>
    public abstract class NumericInput : NumericUpDown
    {
        protected NumericInput()
        {
            BackgroundStyle = new ElementStyle();
            // DotNetBar's editors hold their text box first (Controls[0]); NumericUpDown adds its buttons first.
            foreach (Control child in Controls)
                if (child is TextBoxBase)
                {
                    Controls.SetChildIndex(child, 0);
                    break;
                }
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public bool ShowUpDown { get; set; }

        protected void SetValue(decimal value)
        {
            base.Value = Math.Max(Minimum, Math.Min(Maximum, value));
        }
    }

    public class IntegerInput : NumericInput
    {
        public IntegerInput()
        {
            Minimum = int.MinValue;
            Maximum = int.MaxValue;
        }

        public new int Value
        {
            get { return (int)base.Value; }
            set { SetValue(value); }
        }

        public int MinValue
        {
            get { return (int)Minimum; }
            set { Minimum = value; }
        }

        public int MaxValue
        {
            get { return (int)Maximum; }
            set { Maximum = value; }
        }
    }

    public class DoubleInput : NumericInput
    {
        private string displayFormat;

        public DoubleInput()
        {
            Minimum = -1000000000000m;
            Maximum = 1000000000000m;
            DecimalPlaces = 2;
            ButtonFreeText = new InputButtonSettings();
        }

        public InputButtonSettings ButtonFreeText { get; private set; }
        public bool FreeTextEntryMode { get; set; }

        public new double Value
        {
            get { return (double)base.Value; }
            set { SetValue((decimal)value); }
        }

        public double MinValue
        {
            get { return (double)Minimum; }
            set { Minimum = (decimal)value; }
        }

        public double MaxValue
        {
            get { return (double)Maximum; }
            set { Maximum = (decimal)value; }
        }

        public new double Increment
        {
            get { return (double)base.Increment; }
            set { base.Increment = (decimal)value; }
        }

        /// <summary>A .NET number format such as "0.00"; the digits after its point set the decimals shown.</summary>
        public string DisplayFormat
        {
            get { return displayFormat; }
            set
            {
                displayFormat = value;
                int point = (value ?? "").IndexOf('.');
                DecimalPlaces = point < 0 ? 0 : value.Length - point - 1;
            }
        }
    }
}
