/*
 * Turns alert state events into what the console shows: a transition text with an icon category, a
 * list-view subitem carrying that text, and a shorter wording for the details view. It also checks
 * whether any alert in a list concerns a server metric. GetTransitionState takes its text from
 * SPAlert.GetTransitionStateString and picks the icon in its own switch, and
 * GetTransitionListViewSubItem builds on it. All methods are static and share no state.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class AlertHelpers
    {
        /// <summary>
        /// Icon categories chosen by GetTransitionState, with explicit numbers, so any code that
        /// stores or compares them as integers depends on these assignments staying as they are.
        /// </summary>
        public enum TransitionIcon
        {
            iconNONE = 0,
            iconRAISED_TO_CRITICAL = 1,
            iconRAISED_TO_WARNING = 2,
            iconLOWERED_TO_WARNING = 3,
            iconLOWERED_TO_OK = 4,
            iconREMAINED_CRITICAL = 5,
            iconREMAINED_WARNING = 6,
            iconDISABLED = 7,
            iconREMAINED_OK = 8,
        };

        /// <summary>
        /// Initial events are treated like a move into that state: InitialOK gets the lowered-to-OK
        /// icon, InitialCritical the raised-to-critical icon, InitialWarning the raised-to-warning
        /// icon and InitialDisabled the disabled icon; any event not listed gets iconNONE.
        /// </summary>
        public static string GetTransitionState(CoreGlobals.StateEvent stateEvent, out TransitionIcon iconIndex)
        {
            string transitionState = SPAlert.GetTransitionStateString(stateEvent);

            // The out parameter must be assigned on every path, so the default is set before the
            // switch.
            iconIndex = TransitionIcon.iconNONE;

            // Set Icon based on event
            switch (stateEvent)
            {
                case CoreGlobals.StateEvent.CriticalToCritical:
                    iconIndex = TransitionIcon.iconREMAINED_CRITICAL;
                    break;
                case CoreGlobals.StateEvent.WarningToWarning:
                    iconIndex = TransitionIcon.iconREMAINED_WARNING;
                    break;
                case CoreGlobals.StateEvent.OKToOK:
                    iconIndex = TransitionIcon.iconREMAINED_OK;
                    break;
                case CoreGlobals.StateEvent.CriticalToWarning:
                    iconIndex = TransitionIcon.iconLOWERED_TO_WARNING;
                    break;
                case CoreGlobals.StateEvent.CriticalToOK:
                case CoreGlobals.StateEvent.WarningToOk:
                case CoreGlobals.StateEvent.InitialOK:
                    iconIndex = TransitionIcon.iconLOWERED_TO_OK;
                    break;
                case CoreGlobals.StateEvent.OKToCritical:
                case CoreGlobals.StateEvent.WarningToCritical:
                case CoreGlobals.StateEvent.InitialCritical:
                    iconIndex = TransitionIcon.iconRAISED_TO_CRITICAL;
                    break;
                case CoreGlobals.StateEvent.OkToWarning:
                case CoreGlobals.StateEvent.InitialWarning:
                    iconIndex = TransitionIcon.iconRAISED_TO_WARNING;
                    break;
                case CoreGlobals.StateEvent.CriticalToDisabled:
                case CoreGlobals.StateEvent.WarningToDisabled:
                case CoreGlobals.StateEvent.OKToDisabled:
                case CoreGlobals.StateEvent.InitialDisabled:
                    iconIndex = TransitionIcon.iconDISABLED;
                    break;
                default:
                    iconIndex = TransitionIcon.iconNONE;
                    break;
            }
            return transitionState;
        }

        /// <summary>
        /// Only the text reaches the subitem; the icon picked by GetTransitionState is discarded
        /// here, and the owner is passed straight to the subitem constructor.
        /// </summary>
        public static ListViewItem.ListViewSubItem GetTransitionListViewSubItem(ListViewItem owner, Melretro.SharePoint.DiagnosticManager.CoreServices.CoreGlobals.StateEvent stateEvent)
        {
            TransitionIcon iconIndex = TransitionIcon.iconNONE;
            string transStr = GetTransitionState(stateEvent, out iconIndex);
            ListViewItem.ListViewSubItem lvSubItem = new ListViewItem.ListViewSubItem(owner, transStr);
            return lvSubItem;
        }

        /// <summary>
        /// Returns true at the first alert whose metric MetricHelper.IsServerMetric accepts; a null
        /// or empty list returns false without looping.
        /// </summary>
        public static bool AlertListContainsServerAlerts(List<SPAlert> alertList)
        {
            if (alertList == null || (alertList.Count == 0))
            {
                return false;
            }
            foreach (SPAlert al in alertList)
            {
                if (MetricHelper.IsServerMetric(al.Metric))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For Alerts Details View
        /// Returns the 'ChangeState' for alerts
        /// </summary>
        public static string GetDetailsViewChangeState(CoreGlobals.StateEvent stateEvent)
        {
            // The wording names the state that was left rather than the one reached, so
            // CriticalToOK and CriticalToWarning both read "Lowered from Critical".
            string transState = "";

            // Translate 
            switch (stateEvent)
            {
                case CoreGlobals.StateEvent.CriticalToCritical:
                    transState = "Remained Critical";
                    break;
                case CoreGlobals.StateEvent.WarningToWarning:
                    transState = "Remained Warning";
                    break;
                case CoreGlobals.StateEvent.CriticalToOK:
                case CoreGlobals.StateEvent.CriticalToWarning:
                    transState = "Lowered from Critical";
                    break;
                case CoreGlobals.StateEvent.WarningToOk:
                    transState = "Lowered from Warning";
                    break;
                case CoreGlobals.StateEvent.OkToWarning:
                case CoreGlobals.StateEvent.OKToCritical:
                    transState = "Raised from OK";
                    break;
                case CoreGlobals.StateEvent.WarningToCritical:
                    transState = "Raised from Warning";
                    break;
                // OKToOK, the Initial events, the transitions to Disabled and any other event all
                // give an empty string.
                default:
                    transState = "";
                    break;
            }
            return transState;
        }
    }
}
