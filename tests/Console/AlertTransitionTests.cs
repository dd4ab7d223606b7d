/*
 * Checks the alert views' transition helpers. GetTransitionState returns a direction text for a
 * state event and gives the icon through its out parameter, GetDetailsViewChangeState returns the
 * phrase for the details view, and AlertListContainsServerAlerts tells whether any alert has a
 * metric in Globals.serverMetricInfoList. First states get an empty text but the icon of moving
 * into that state, and an event that has no transition icon gets iconNONE.
 */
using System.Collections.Generic;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.ManagementConsole;
using Xunit;
using StateEvent = Melretro.SharePoint.DiagnosticManager.CoreServices.CoreGlobals.StateEvent;
using Icon = Melretro.SharePoint.DiagnosticManager.ManagementConsole.AlertHelpers.TransitionIcon;

namespace Tests.Console
{
    /// <summary>How the alert views show an alert's change of state: its icon, its text and its details phrase.</summary>
    public class AlertTransitionTests
    {
        [Theory]
        [InlineData(StateEvent.CriticalToCritical, Icon.iconREMAINED_CRITICAL, "No change")]
        [InlineData(StateEvent.OKToOK, Icon.iconREMAINED_OK, "No change")]
        [InlineData(StateEvent.CriticalToWarning, Icon.iconLOWERED_TO_WARNING, "Lowered")]
        [InlineData(StateEvent.WarningToOk, Icon.iconLOWERED_TO_OK, "Lowered")]
        [InlineData(StateEvent.OkToWarning, Icon.iconRAISED_TO_WARNING, "Raised")]
        [InlineData(StateEvent.WarningToCritical, Icon.iconRAISED_TO_CRITICAL, "Raised")]
        [InlineData(StateEvent.CriticalToDisabled, Icon.iconDISABLED, "Disabled")]
        public void TransitionsGetTheIconOfTheirDirection(StateEvent stateEvent, Icon expectedIcon, string expectedText)
        {
            Icon icon;
            // A move to a more severe state is Raised, to a less severe one Lowered, to the same
            // state No change, and to disabled Disabled; the icon names the state reached.
            Assert.Equal(expectedText, AlertHelpers.GetTransitionState(stateEvent, out icon));
            Assert.Equal(expectedIcon, icon);
        }

        [Theory]
        [InlineData(StateEvent.InitialOK, Icon.iconLOWERED_TO_OK)]
        [InlineData(StateEvent.InitialWarning, Icon.iconRAISED_TO_WARNING)]
        [InlineData(StateEvent.InitialCritical, Icon.iconRAISED_TO_CRITICAL)]
        [InlineData(StateEvent.InitialDisabled, Icon.iconDISABLED)]
        public void FirstStatesShareTheIconOfMovingIntoThatState(StateEvent stateEvent, Icon expectedIcon)
        {
            Icon icon;
            Assert.Equal("", AlertHelpers.GetTransitionState(stateEvent, out icon));
            Assert.Equal(expectedIcon, icon);
        }

        [Fact]
        public void AnEventWithoutATransitionGetsNoIcon()
        {
            Icon icon;
            // Only the icon is checked; the returned text is not.
            AlertHelpers.GetTransitionState(StateEvent.DISABLED_OK, out icon);
            Assert.Equal(Icon.iconNONE, icon);
        }

        [Theory]
        [InlineData(StateEvent.CriticalToOK, "Lowered from Critical")]
        [InlineData(StateEvent.CriticalToWarning, "Lowered from Critical")]
        [InlineData(StateEvent.OKToCritical, "Raised from OK")]
        [InlineData(StateEvent.WarningToCritical, "Raised from Warning")]
        [InlineData(StateEvent.WarningToWarning, "Remained Warning")]
        [InlineData(StateEvent.InitialCritical, "")]
        [InlineData(StateEvent.OKToOK, "")]
        public void TheDetailsPhraseNamesTheStateTheAlertLeft(StateEvent stateEvent, string expected)
        {
            // The phrase names the state left, so CriticalToOK and CriticalToWarning share one;
            // first states and OKToOK give an empty phrase while WarningToWarning does not.
            Assert.Equal(expected, AlertHelpers.GetDetailsViewChangeState(stateEvent));
        }

        [Fact]
        public void OnlyAlertsOnServerMetricsCountAsServerAlerts()
        {
            // Sets a shared static list, so any later test that reads serverMetricInfoList sees
            // this value.
            Globals.serverMetricInfoList = new List<int> { 31003 };
            SPAlert pageAlert = new SPAlert { Metric = 31013 };
            SPAlert serverAlert = new SPAlert { Metric = 31003 };

            // A null list counts as having no server alerts, and one matching alert among others
            // is enough.
            Assert.False(AlertHelpers.AlertListContainsServerAlerts(null));
            Assert.False(AlertHelpers.AlertListContainsServerAlerts(new List<SPAlert> { pageAlert }));
            Assert.True(AlertHelpers.AlertListContainsServerAlerts(new List<SPAlert> { pageAlert, serverAlert }));
        }
    }
}
