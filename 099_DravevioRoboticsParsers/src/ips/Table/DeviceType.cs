/*
 * Declares an internal set of device kinds and a small scope contract for defining and resolving
 * symbols by name.
 */
namespace Dravevio.Robotics.Parsers.ips.Table
{
    /// <summary>
    /// Values are implicit positions from zero, iircoeff 0 through connection 38, so inserting or
    /// reordering members shifts every later number.
    /// </summary>
    enum DeviceType
    {
        iircoeff,
        iirFilter,
        meanFilter,
        linearcurve,
        indextable,
        strobedevice,
        sensor,
        venturisensor,
        actuator,
        regulator,
        bellregulator,
        hvdController,
        filterassign,
        selector,
        mixer,
        potlifealarm,
        deviationalarm,
        limitalarm,
        peakdetectalarm,
        applicator,
        interlocker,
        partlogger,
        brushdevice,
        batchengine,
        mcengine,
        variabledevice,

        logicdevice,
        filterdevice,
        ipolaxis,
        selectorfilter,
        elogcatcher,
        conveyortracker,
        pwmdevice,
        pulsemixer,
        coarseencoder,
        imsdevice,

        lcmfunction,
        parameter,
        connection
    }

    /// <summary>
    /// Holds only naming, enclosing-scope access, define and resolve, with no child-scope members.
    /// </summary>
    public interface IScope
    {
        string GetScopeName();

        IScope GetEnclosingScope();

        void Define(Symbol sym);

        Symbol Resolve(string name);
    }
}
