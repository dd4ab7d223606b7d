/*
 * Holds one control's timing, size and weighting figures, and orders controls by render time so
 * that the slowest come first when sorted.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    public class ControlData : IComparable<ControlData>
    {
        public String name;
        public String id;
        public ControlType controlType;
        public enum ControlType { HtmlControl, WebPart, WebControl };

        public DateTime startTime;
        public DateTime endTime;

        public float renderTimeInSec;
        public CoreGlobals.RenderQuality renderQuality;

        public float objectSizeInBytes;

        public float renderTimeWeight;
        public float objectSizeWeight;

        /// <summary>
        /// The order is reversed on purpose: 2.5 seconds against 0.8 returns -1, so the 2.5-second
        /// control sorts ahead. Equal times return 0, and a null other throws.
        /// </summary>
        public Int32 CompareTo(ControlData other)
        {
            if (this.renderTimeInSec < other.renderTimeInSec)
                return 1;
            else if (this.renderTimeInSec > other.renderTimeInSec)
                return -1;
            else
                return 0;
        }

    }

}
