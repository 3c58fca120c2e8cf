/*
 * Lists the controller's mechanical units as MechUnitInfo4 entries. GetMechUnits copies each
 * RobMechUnitData record directly, while GetMechUnitsOld feeds the older mode list through a
 * MechUnitFactory. Both block on their task and rethrow failures through ExceptionManager.Create.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;
using System;
using System.Collections.Generic;



namespace Adapters
{
  internal class MotionSystemAdapter : Adapter
  {
    internal MotionSystemAdapter(ControllerInternal ctrl, DRAVEVIO.Robotics.Url url)
      : base(ctrl, url)
    { }

    public List<MechUnitInfo4> GetMechUnits()
    {
      try
      {
        RobMechUnitData[] mechUnits = Connection.Motion.GetMechanicalUnitsData().Result;

        List<MechUnitInfo4> mechlist = new List<MechUnitInfo4>();
        foreach (var mu in mechUnits)
        {
          MechUnitInfo4 muInfo = default(MechUnitInfo4);
          muInfo.Name = mu.name;
          muInfo.DriveModule = mu.driveModule;

          // Activated is true only for RobMechUnitMode.Activated; any other mode gives false.
          if (mu.mode == RobMechUnitMode.Activated)
          {
            muInfo.Activated = true;
          }
          else
          {
            muInfo.Activated = false;
          }
          // Type holds the integer value of the same mode enum.
          muInfo.Type = (int)mu.mode;

          mechlist.Add(muInfo);
        }

        return mechlist;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public List<MechUnitInfo4> GetMechUnitsOld()
    {

      try
      {
        var mechUnits = Connection.Motion.GetMechanicalUnitsModeListOld().Result;

        // The factory takes one entry per item, and ToList returns the collected units.
        MechUnitFactory MechUnitFctry = new MechUnitFactory();
        foreach (var mu in mechUnits)
        {
          MechUnitFctry.AddMechUnitFactory(mu);
        }
        return MechUnitFctry.ToList();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }
  }


}
