/*
 * Supplies paint-process services for an IRC5 controller by matching the requested interface type
 * and building a new implementation bound to the given paint and, for most services, to this
 * controller. Each request creates a fresh object; requests for an unsupported type yield the
 * type's default value.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
  [RobotControllerInfo("IRC5", "DRAVEVIO AS, Robotics (OBVILIO)")]
  public class Rw5Controller : IRC5Controller
  {
    public Rw5Controller(
      string name,  
      string node,  
      string systemId, 
      string systemName,
      string plantStructurePath, 
      string controllerPath)
      : base("IRC5",
        name,
        node,
        systemId,
        systemName,
        plantStructurePath,
        controllerPath)
    {      
    }

    public override T GetService<T>(IMachine machine, IPaint paint)
    {
      if (typeof(T) == typeof(IJobQueue))
      {
        // Going through object is needed because the compiler cannot convert a concrete class
        // straight to the unconstrained T; the cast succeeds because T was just matched.
        object obj = new JobQueue(paint, this);
        return (T)obj;
      }
      if (typeof(T) == typeof(IPaintCommands))
      {
        object obj = new PaintCommands(paint, this);
        return (T)obj;
      }
      if (typeof(T) == typeof(IProcessConfig))
      {
        object obj = new ProcessConfig(paint, this);
        return (T)obj;
      }
      if (typeof(T) == typeof(IProcessStatus))
      {
        // Only the status service takes all three of paint, controller and machine.
        object obj = new ProcessStatus(paint, this, machine);
        return (T)obj;
      }
      if (typeof(T) == typeof(IMaterialChange))
      {
        // The material change service gets the machine and paint but no controller reference.
        object obj = new MaterialChange(machine, paint);
        return (T)obj;
      }
      
      // Unmatched types, including subtypes of the listed interfaces, return null for reference
      // types.
      return default(T);
    }
  }
}
