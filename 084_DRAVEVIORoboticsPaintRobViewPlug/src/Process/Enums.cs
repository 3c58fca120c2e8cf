/*
 * Names the kinds of material map a cavity can be edited under, and the pending-change state a
 * mapping file carries until it is saved.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process
{
    public enum CavityMaterialMapType
    {
        ValveMapping,
        CleanByColor,
        FillByColor,
        BTabNDX,
        Action
    }

    public enum MappingFileState
    {
        Created, Updated, Deleted, Unchanged
    }
}
