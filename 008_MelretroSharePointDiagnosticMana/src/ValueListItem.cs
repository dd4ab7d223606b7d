/*
 * Pairs a value of any type with the text to display for it; ToString returns that text, so a list
 * control that shows items by ToString displays the label while the value stays attached.
 */
namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class ValueListItem<T>
    {
        T _value;
        string _displayString;

        public T Value
        {
            get { return _value; }
        }

        public string DisplayString
        {
            get { return _displayString; }
        }

        public ValueListItem(T value, string displayString)
        {
            _value = value;
            _displayString = displayString;
        }

        public override string ToString()
        {
            return _displayString;
        }
    }
}
