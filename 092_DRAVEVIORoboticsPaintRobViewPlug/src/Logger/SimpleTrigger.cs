/*
 * Declares the operators for logger triggers: composite ones that join triggers, and simple
 * comparisons whose Description attribute holds the symbol shown for each.
 */
using System;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger
{
    [Flags]
    internal enum CompositeTriggerOperators
    {
        Unspecified = 0x00,
        And = 0x01,
        Or = 0x02,
        Xor = 0x03
    }

    /// <summary>
    /// Members take implicit values 0 to 7 in declared order, so reordering them changes any stored
    /// numbers.
    /// </summary>
    public enum SimpleTriggerOperators
    {
        [Description("<")]
        lessthan,
        [Description(">")]
        morethan,
        [Description("==")]
        equals,
        [Description("<=")]
        lessorequal,
        [Description(">=")]
        moreorequal,
        [Description("!=")]
        notequals,
        [Description("True")]
        True,
        [Description("False")]
        False

    }
}
