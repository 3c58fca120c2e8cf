using System.Runtime.CompilerServices;

// The main program sets RobView.API and implements the internal host interfaces; the GUI library
// reads RobView.Internals.
[assembly: InternalsVisibleTo("DRAVEVIO.Robotics.Paint.RobView")]
[assembly: InternalsVisibleTo("DRAVEVIO.Robotics.Paint.RobView.GUILibrary")]
[assembly: InternalsVisibleTo("PluginApi.Tests")]
[assembly: InternalsVisibleTo("Ips.Tests")]
[assembly: InternalsVisibleTo("Communication.Tests")]
