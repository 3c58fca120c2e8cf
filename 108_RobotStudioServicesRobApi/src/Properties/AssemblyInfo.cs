using System.Runtime.CompilerServices;

// The desktop library builds on the internals of this one (connections, file transfer, host
// services).
[assembly: InternalsVisibleTo("RobotStudio.Services.RobApi.Desktop")]
