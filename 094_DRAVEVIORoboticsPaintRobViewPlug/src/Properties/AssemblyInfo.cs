using System.Runtime.CompilerServices;

// The main program sets RobView.API and implements the internal host interfaces; the GUI library
// reads RobView.Internals.
[assembly: InternalsVisibleTo("DRAVEVIO.Robotics.Paint.RobView")]
[assembly: InternalsVisibleTo("DRAVEVIO.Robotics.Paint.RobView.GUILibrary")]
[assembly: InternalsVisibleTo("DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess")]
[assembly: InternalsVisibleTo("PluginApi.Tests")]
[assembly: InternalsVisibleTo("Plugins.Tests")]
[assembly: InternalsVisibleTo("Ips.Tests")]
[assembly: InternalsVisibleTo("MainProgram.Tests")]
[assembly: InternalsVisibleTo("PlantStructure.Tests")]
// The user-screen loader initializes screen controls and components and tells them when the screen shows.
[assembly: InternalsVisibleTo("DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens")]
[assembly: InternalsVisibleTo("Controls.Tests")]
[assembly: InternalsVisibleTo("Controller.Tests")]
[assembly: InternalsVisibleTo("Communication.Tests")]
