/*
 * Wraps a program file as a module, passing its name and path through from the IFile and building
 * a short display text in ToString.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
  internal class Module : IModule
  {
    IFile m_file;

    public Module(IFile file)
    {
      m_file = file;
    }

    public string Name
    {
      get
      {
        return m_file.Name;
      }
    }

    public string Path
    {
      get
      {
        return m_file.Path;
      }
    }

    public IFile File
    {
      get { return m_file; }
    }

    public override string ToString()
    {
      // A path with more than two '/' loses every "/Programs", so "/R1/Programs/Main" shows as
      // "/R1/Main"; a shorter path shows only the file name.
      if (File.Path.Split(new char[] { '/' }).Length - 1 > 2)
        return File.Path.Replace("/Programs", "");
      return File.Name;
    }
  }
}
