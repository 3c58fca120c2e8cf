/*
 * Plain data holders for I/O signals, units and buses, filled in within the assembly through
 * internal setters and read-only to other callers.
 */
using System;
using System.Collections.Generic;

namespace RobotStudio.Services.RobApi.Retained
{
    public class RobRetainedIOSignal
    {
        public string Name { get; internal set; }
        public RobIOSignalType Type { get; internal set; }
        public string Unit { get; internal set; }
        public string UnitMapString { get; internal set; }
        public List<int> UnitMap { get; internal set; }
        public string Access { get; internal set; }
        public bool Inverted { get; internal set; }
        /// <summary>
        /// Limits are stored as object, so readers must know the signal type to use them.
        /// </summary>
        public object Min { get; internal set; }
        public object Max { get; internal set; }
        public string Label { get; internal set; }
        public string Category { get; internal set; }

        /// <summary>
        /// Returns Name so lists and bindings show the signal name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Only AI, DI and GI count as inputs; every other type returns false.
        /// </summary>
        public bool IsInput { get { return this.Type == RobIOSignalType.AI || this.Type == RobIOSignalType.DI
                    || this.Type == RobIOSignalType.GI; } }
    }

    public class RobRetainedIOUnit
    {
        public string Name { get; internal set; }
        public string Bus { get; internal set; }
        public RobIOAccessLevel AccessLevel { get; internal set; }
        public bool Simulated { get; internal set; }
        public bool DenyDeactivate { get; internal set; }

    }

    public class RobRetainedIOBus
    {
        public string Name { get; internal set; }
        public string BusType { get; internal set; }
        /// <summary>
        /// The match is exact and case-sensitive, so only "LOC" and "Local" count as local.
        /// </summary>
        public bool IsLocal { get { return this.Name == "LOC" || this.Name == "Local"; } }
        public bool Simulated { get; internal set; }

    }
}
