using System.Runtime.CompilerServices;

// The git cache (folder 007) builds on the cache internals of this assembly.
[assembly: InternalsVisibleTo("DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache")]
