using System;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
  /// <summary>
  /// The new root of a tree (a folder path for the file system tree, a machine for the machine tree).
  /// </summary>
  public class RootChangeEventArgs : EventArgs
  {
    public RootChangeEventArgs(object root)
    {
      Root = root;
    }

    public object Root { get; private set; }
  }

  /// <summary>
  /// Whether a tree now takes input.
  /// </summary>
  public class EnabledChangeEventArgs : EventArgs
  {
    public EnabledChangeEventArgs(bool enabled)
    {
      Enabled = enabled;
    }

    public bool Enabled { get; private set; }
  }

  /// <summary>
  /// A message a tree asks its host to show.
  /// </summary>
  public class NewMessageEventArgs : EventArgs
  {
    public NewMessageEventArgs(string title, string message)
    {
      Title = title;
      Message = message;
    }

    public string Title { get; private set; }
    public string Message { get; private set; }
  }
}
