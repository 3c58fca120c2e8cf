/*
 * Finds plugin assemblies in the Plugins folder beside the executable and registers their types in
 * the main form's plugin and control lists and in PlantStructureFactory's controller, server and
 * scanner type lists. FindPlugins drives the work. When plugins.xml exists, it loads each listed
 * assembly, resolves the named type and routes it by the entry's Type attribute, then scans every
 * unlisted DLL from the FileInfo property. Without the XML it scans them all. Scanning goes
 * through LoadFile, which drops non-.NET images by reading the PE header and, optionally, files
 * named like DLLs in the executable's folder, then routes each type by attribute or base class to
 * an Add method. Folder listings are cached in static fields on first use and never reset here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

namespace DRAVEVIO.Robotics.Paint.RobView
{
   public class PluginLoader
   {
      #region Variables

      /// <summary>
      /// Cached recursive listing of candidate DLLs, filled once by the FileInfo getter and reused
      /// by every later call.
      /// </summary>
      private static FileInfo[] m_fileInfo = null;
      /// <summary>
      /// File name only; FindPlugins joins it with the Plugins folder path.
      /// </summary>
      private static string _pluginFile = "plugins.xml";
      static FileInfo[]         _nativeRV5FileInfo = null; // The native RobView5 assemblies

      #endregion

      /// <summary>
      /// The lookup runs only on the first read, so a Plugins folder created later in the process
      /// is not picked up.
      /// </summary>
      public static FileInfo[] FileInfo
      {
         get
         {
            //First scan in Plugins folder
            if (m_fileInfo == null)
            {
               string path = GetPluginsPath();
               if (!Directory.Exists(path))
               {
                  // The Plugins folder cannot be found, so scan the assembly path for assemblies instead
                  DRAVEVIO.Robotics.Paint.Logging.Log.Msg(DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Warning, "RobView", "Unable to locate the Plugins folder ({0})\nThe System does not follow the plugins location rules", path);
                  // The fallback scans the executable's folder and all its subfolders. LoadFile
                  // later skips files whose names match a top-level DLL there, so in practice only
                  // assemblies in subfolders with other names get registered.
                  DirectoryInfo dirPlugin = new DirectoryInfo(GetRobViewPath());
                  m_fileInfo = dirPlugin.GetFiles("*.dll", SearchOption.AllDirectories);
               }
               else
               {
                  DirectoryInfo dirPlugin = new DirectoryInfo(GetPluginsPath());
                  m_fileInfo = dirPlugin.GetFiles("*.dll", SearchOption.AllDirectories);
               }
            }
            return m_fileInfo;
         }
      }

      static string GetPluginsPath()
      {
         return Path.Combine(GetRobViewPath(), "Plugins");
      }

      /// <summary>
      /// Gets the path for RobView, 
      /// where all the RobView DI assemblies are located
      /// </summary>
      /// <returns></returns>
      private static string GetRobViewPath()
      {
        // Taken from the WinForms executable path, so it is the folder of the running exe, not the
        // current working directory.
        return Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
      }

      /// <summary>
      /// Gets all the native FileInfo from the RobView.exe folder
      /// </summary>
      public static FileInfo[] GetNativeRV5FileInfo()
      {
         // Filled once and kept for the process lifetime; IsNativeRV5Assembly compares against
         // this top-level listing.
         if (_nativeRV5FileInfo == null)
         {
            DirectoryInfo dirNative = new DirectoryInfo(GetRobViewPath());
            _nativeRV5FileInfo = dirNative.GetFiles("*.dll", SearchOption.TopDirectoryOnly);
         }
         return _nativeRV5FileInfo;
      }

      /// <summary>
      /// Loads the plugins.
      /// </summary>
      public static void FindPlugins()
      {
         try
         {

            // The XML is looked up only inside the Plugins folder, even when the FileInfo property
            // has fallen back to the executable's folder.
            string pluginFile = Path.Combine(GetPluginsPath(),_pluginFile);
            if (File.Exists(pluginFile))
            {
               var xDoc = XDocument.Load(pluginFile);
               // This is a deferred LINQ query. It is evaluated again by the foreach below and by
               // every Any call in the unlisted-file scan. A Plugin element without a File or Type
               // attribute throws during evaluation, and the outer catch then ends the whole
               // method, including the IPS load.
               var pluginInfo = from xx in xDoc.Descendants("Plugin")
                                select new
                                {
                                  // Path.Combine returns the attribute unchanged when it is an
                                  // absolute path, so entries may point outside the Plugins
                                  // folder.
                                  File=Path.Combine(GetPluginsPath(),  xx.Attribute("File").Value),
                                  TypeName = xx.Value,
                                  PluginType = xx.Attribute("Type").Value
                                };

               foreach (var p in pluginInfo)
               {
                  // An "ignore" entry is not loaded, but it still counts as listed in the later
                  // Any check. Its file is therefore also excluded from the attribute scan, which
                  // makes this a way to suppress a DLL.
                  if (p.TypeName.Equals("ignore", StringComparison.OrdinalIgnoreCase)) continue;

                  // The try is the body of this if, so a missing file is skipped silently with no
                  // log entry.
                  if (File.Exists(p.File))
                  try
                  {
                     // Listed files skip the .NET and native checks that LoadFile applies. A load
                     // failure is logged and skips only this entry.
                     Assembly assembly = Assembly.LoadFrom(p.File);
                     if (assembly == null)
                     {
                        PluginAPI.Logger.Internal.LogWarningMessage("PluginLoader", "Failed to load assembly file {0}", p.File);
                        continue;
                     }
                     // GetType needs the namespace-qualified name from the element's text; a wrong
                     // name only logs a warning and moves on.
                     Type type = assembly.GetType(p.TypeName);
                     if (type == null)
                     {
                        PluginAPI.Logger.Internal.LogWarningMessage("PluginLoader", "Failed to load type file {0}", p.TypeName);
                        continue;
                     }

                     // Type values are compared case-insensitively. An unrecognised value loads
                     // the assembly but registers nothing. A duplicate name thrown by an Add
                     // method lands in the catch below and skips only this entry.
                     if (p.PluginType.Equals("plugin", StringComparison.OrdinalIgnoreCase))
                     {
                        AddPlugin(type, null);
                     }
                     else if (p.PluginType.Equals("control", StringComparison.OrdinalIgnoreCase))
                     {
                        AddControlType(type);
                        // The plugin's folder is added to the AppDomain probing path so that
                        // assemblies it references from that folder can be resolved later.
                        AppDomain.CurrentDomain.AppendPrivatePath(Path.GetDirectoryName(p.File));
                     }
                     else if (p.PluginType.Equals("RobotController", StringComparison.OrdinalIgnoreCase))
                     {
                        AddRobotControllerType(type);
                     }
                     else if (p.PluginType.Equals("Server", StringComparison.OrdinalIgnoreCase))
                     {
                        AddServerType(type);
                     }
                     else if (p.PluginType.Equals("ServerScanner", StringComparison.OrdinalIgnoreCase))
                     {
                        AddServerScannerType(type);
                     }
                     else if (p.PluginType.Equals("RobotControllerScanner", StringComparison.OrdinalIgnoreCase))
                     {
                        AddRobotControllerScannerType(type);
                     }
                     else if (p.PluginType.Equals("IPSScanner", StringComparison.OrdinalIgnoreCase))
                     {
                        AddIPSScannerType(type);
                     }
                  }
                  catch (Exception ex)
                  {
                     DRAVEVIO.Robotics.Paint.Logging.Log.Msg(DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Error, "RobView5", "Exception when loading {0} - {1}", p.File, ex.Message);
                  }
               }
               
               // Add missing files....
               foreach( var file  in FileInfo)
               {
                  // A file counts as already handled when its full path matches a listed entry,
                  // ignoring case. Listed files are never loaded a second time through the
                  // attribute scan.
                  if (!pluginInfo.Any(d => d.File.Equals(file.FullName, StringComparison.OrdinalIgnoreCase)))
                  {
                     SplashScreen.SetProgressText("Checking..." + file.Name);
                     Console.WriteLine(file.FullName);
                     // Unlisted files go through the full check: not .NET or matching a native
                     // name means the file is skipped.
                     LoadFile(file,true);
                  }

               }

            }
            else
            {
               foreach (FileInfo file in FileInfo)
               {
                  SplashScreen.SetProgressText("Checking..." + file.Name);
                  LoadFile(file,true);
               }
            }
            {
               string path = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
               DirectoryInfo dirRV = new DirectoryInfo(path);
               // The IPS assembly sits in the executable's folder, so it is loaded with the
               // native-name check off; with the check on, it would match its own entry in the
               // native list and be skipped. If the file is absent, indexing [0] throws and the
               // outer catch logs it.
               LoadFile(dirRV.GetFiles("DRAVEVIO.Robotics.Paint.RobView.IPS.dll")[0],false);
            }

         }
         catch (Exception e)
         {
            PluginAPI.Logger.Internal.LogException(e);
         }

        }

        #region dotNet - Native assemply - RobView5 - comparison methods
        /// <summary>
        /// Tests if an assemly is a .NET assemply or a native assemply
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool isDotNetAssembly(string file)
        {
            // The stream is opened outside the try, so a missing or locked file throws to the
            // caller instead of returning false.
            Stream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
            try
            {
                // The walk follows the PE layout. The DWORD at 0x3C gives the PE header offset.
                // The PE signature and the 20-byte COFF header follow, and then the optional
                // header magic. Example: with the PE header at 0x80, the magic sits at 0x98. A
                // PE32 image (0x10B) has its data directories 96 bytes further on, at 0xF8; a
                // PE32+ image, 112 bytes on. Offsets above 65535 make Convert.ToUInt16 throw,
                // which returns false.
                BinaryReader reader = new BinaryReader(fs);
                // Change stream to position of Signature RVA
                fs.Position = 0x3C;
                // Find offset of PE signature
                uint peHeaderPointer = reader.ReadUInt32();

                // Change stream to position of PE Header
                fs.Position = peHeaderPointer;
                // Read PE Signature
                uint peHeaderSignature = reader.ReadUInt32();
                // Read Machine
                ushort machine = reader.ReadUInt16();
                // Read number of sections
                ushort sections = reader.ReadUInt16();
                // Read Timestamp
                uint timestamp = reader.ReadUInt32();
                // Read Pointer to Symboltable (zero for .NET applications)
                uint pSymbolTable = reader.ReadUInt32();
                // Read number of symbols (zero for .NET applications)
                uint noOfSymbols = reader.ReadUInt32();
                // Read the size of the Optional header
                ushort optionalHeaderSize = reader.ReadUInt16();
                // Read the characteristics flags
                ushort characteristics = reader.ReadUInt16();

                // Read the optional header magic (0x10B for PE32, 0x20B for PE32+)
                ushort magic = reader.ReadUInt16();

                // The offset where CLI-headers data-directories begins equals the offset + 96 for PE32 and 112 for PE32+
                ushort posRVADir = Convert.ToUInt16(Convert.ToUInt16(fs.Position - 2) + (magic == 0x20B ? 112 : 96));

                // Change stream to position of CLI Header
                fs.Position = posRVADir;
                // Read CLI virtual address and size
                uint[] ads = new uint[16];
                uint[] sizes = new uint[16];
                // Reads 15 address/size pairs; entry 14 is the CLR runtime header directory
                // defined by the PE format.
                for (int i = 0; i < 15; ++i)
                {
                    ads[i] = reader.ReadUInt32();
                    sizes[i] = reader.ReadUInt32();                    
                }

                // if the assemply is a native assemply then the virtual address of
                // the CLI header will be zero
                if (ads[14] == 0)
                {
                    fs.Close();
                    return false;
                }

                fs.Close();
                return true;
            }
            catch (Exception)
            {
                // Truncated or non-PE files throw while reading, for example EndOfStream, and are
                // reported as not .NET.
                return false;
            }
            finally
            {
                fs.Close();
            }
        }
      /// <summary>
      /// Returns true if the file is a native RV5 assemply
      /// </summary>
      /// <param name="file"></param>
      /// <returns></returns>
      public static bool IsNativeRV5Assembly(FileInfo file)
      {
         try
         {
            // Read the native RV5 files
            FileInfo[] files = GetNativeRV5FileInfo();
            foreach (FileInfo fi in files)
            {
               // Only the file name is compared, not the folder. A plugin DLL in any subfolder
               // that shares a name with a top-level DLL in the executable's folder is treated as
               // native.
               if (fi.Name.ToLower().Equals( file.Name.ToLower(), StringComparison.OrdinalIgnoreCase))
               {
                  PluginAPI.Logger.Internal.LogDebugMessage("PluginLoader", "Ignored plugin scanning of RV5 native file named: {0}", file.FullName);
                  return true;
               }
            }
         }
         catch (Exception e)
         {
            PluginAPI.Logger.Internal.LogException(e);
         }
         return false;
      }
      #endregion

      #region Load file functions
      /// <summary>
      /// Callers scanning the plugin folders pass true. The IPS assembly load passes false because
      /// that file is itself in the native listing.
      /// </summary>
      static void LoadFile(FileInfo file, bool checkifNative = true)
        {
            try
            {
               if (!isDotNetAssembly(file.FullName) || (checkifNative && IsNativeRV5Assembly(file))) return;

                Assembly an = Assembly.LoadFrom(file.FullName);
                // GetTypes throws ReflectionTypeLoadException when any type in the assembly cannot
                // load, so nothing from such an assembly is registered; the catch below logs each
                // loader error.
                foreach (Type t in an.GetTypes())
                {
                    // The checks run in this order and the first match wins, so a type carrying
                    // several of these attributes is registered only once. Each attribute check
                    // requires exactly one instance of it.
                    if (t.GetCustomAttributes(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes.PluginInfo), true).Length == 1)
                        AddPlugin(t, null);
                      else if (t.GetCustomAttributes(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes.ControlInfo), true).Length == 1)
                    {
                        // The probing path is extended before AddControlType, so the folder is
                        // added even if the caption turns out to be a duplicate.
                        AppDomain.CurrentDomain.AppendPrivatePath(file.DirectoryName);

                        AddControlType(t);
                    }
                    else if (t.GetCustomAttributes(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.Attributes.RobotControllerInfo), true).Length == 1)
                    {
                        AddRobotControllerType(t);
                    }
                    else if (t.GetCustomAttributes(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes.ServerInfo), true).Length == 1)
                    {
                        AddServerType(t);
                    }
                    else if (t.IsSubclassOf(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.ServerScanner)) && !t.IsAbstract)
                    {
                        AddServerScannerType(t);
                    }
                    else if (t.IsSubclassOf(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.ControllerScanner)) && !t.IsAbstract)
                    {
                        AddRobotControllerScannerType(t);
                    }
                    else if (t.IsSubclassOf(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IPSScanner)) && !t.IsAbstract)
                    {
                        AddIPSScannerType(t);
                    }
                }
            }
            catch (ReflectionTypeLoadException rtle)
            {
                // The message gathers every loader exception into one log entry, each tagged with
                // the file name and source.
                string message = "LoaderException when loading " + file.Name + " - " + rtle.Message;
                foreach (Exception ex in rtle.LoaderExceptions)
                    message += "\nLoaderException: " + file.Name + ", Source: " + ex.Source + " - " + ex.Message;

                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Error, "RobView5", "{0}", message);
            }
            catch (BadImageFormatException)
            {}
            catch (Exception ex)
              {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Error, "RobView5", "Exception when loading {0} - {1}", file.Name, ex.Message);
              }
        }
        #endregion

        #region Add plugin functions
        /// <summary>
        /// Builds the plugin wrapper from a Type, or from an existing instance when internalPlugin
        /// is given. It appends the wrapper to the main form's plugin list and registers a UAS
        /// product under the plugin's name, with a ShowPlugin function and one function for each
        /// UASFunction attribute on the type.
        /// </summary>
        internal static RobViewPluginBase AddPlugin(Type t, PluginBase internalPlugin)
        {
            PluginList plugins = MainForm.theRobView.Plugins;

            RobViewPluginBase rvpp = (internalPlugin == null)
                ? new RobViewPlugin(t)
                : new RobViewPlugin(internalPlugin);

            // A name clash is only logged. The new plugin is still added, so the list can hold two
            // plugins with the same name.
            foreach (RobViewPluginBase rvp in plugins)
            {
                if (rvp.Name.Equals(rvpp.Name, StringComparison.OrdinalIgnoreCase))
                {
                    DRAVEVIO.Robotics.Paint.Logging.Log.Msg(DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Error,"PluginLoader", "Plugin name ({0}) is already used - Specify another name for this plugin",rvpp.Name);
                }
            }

            plugins.Add(rvpp);

            // AddProduct may return null, and every AddFunction call is guarded for that case. The
            // plugin stays registered even without a UAS product.
            DRAVEVIO.Robotics.Paint.RobView.UAS.Product prod = MainForm.theRobView.UASBase.AddProduct(rvpp.Name, "");
            if (prod != null)
                prod.AddFunction("ShowPlugin", "The plugin will be available for the user", FunctionType.Show);

            // Add any custom UAS functions
            object[] tUASAttr = t.GetCustomAttributes(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes.UASFunction), true);
            foreach (object uasAttribute in tUASAttr)
            {
              string FunctionName = ((DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes.UASFunction) uasAttribute).Name;
              string Description = ((DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes.UASFunction) uasAttribute).Description;
              DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.FunctionType functionType = ((DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes.UASFunction)uasAttribute).FunctionType;
              if (prod!=null)
                prod.AddFunction(FunctionName, Description, functionType);
            }
            return rvpp;
        }

        /// <summary>
        /// Captions are compared with ==, which is case-sensitive, unlike the plugin name check in
        /// AddPlugin.
        /// </summary>
        private static void AddControlType(Type t)
        {
            List<RobViewControlType> cstps = MainForm.theRobView.RobViewControlTypes;
            RobViewControlType rvcTest = new RobViewControlType(t);
            foreach (RobViewControlType rvc in cstps)
            {
                if (rvc.ControlCaption == rvcTest.ControlCaption)
                {
                    // The throw leaves the list unchanged; which catch handles it depends on
                    // whether FindPlugins or LoadFile called this method.
                    throw new Exception("Name already in use.");
                }
            }

            cstps.Add(rvcTest);
        }

        private static void AddRobotControllerType(Type t)
        {
            // Registers into the list owned by PlantStructureFactory, which is shared with
            // everything that reads it there.
            System.Collections.Generic.List<RobotControllerType> robotControllerTypes = PlantStructureFactory.RobotControllerTypes;

            DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.RobotControllerType robotControllerTypeCheck = new DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.RobotControllerType(t);
            foreach (DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.RobotControllerType robotController in robotControllerTypes)
            {
                // Uniqueness is by the TypeName computed by RobotControllerType, compared
                // case-sensitively.
                if (robotController.TypeName == robotControllerTypeCheck.TypeName)
                {
                    throw new Exception("TypeName already in use.");
                }
            }

            robotControllerTypes.Add(robotControllerTypeCheck);

            PluginAPI.Logger.Internal.LogDebugMessage("RobView", "PluginLoader added ControllerType: {0}", t.Name);
        }

        private static void AddServerType(Type t)
        {
            System.Collections.Generic.List<ServerType> serverTypes = PlantStructureFactory.ServerTypes;

            DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.ServerType serverTypeCheck = new DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.ServerType(t);
            foreach (DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.ServerType server in serverTypes)
            {
                if (server.TypeName == serverTypeCheck.TypeName)
                {
                    throw new Exception("TypeName already in use.");
                }
            }

            serverTypes.Add(serverTypeCheck);
            PluginAPI.Logger.Internal.LogDebugMessage("RobView", "PluginLoader added ServerType: {0}", t.Name);
        }

        /// <summary>
        /// Scanner types have no duplicate check, so loading the same scanner twice adds it twice.
        /// </summary>
        private static void AddServerScannerType(Type t)
        {
            System.Collections.Generic.List<ServerScannerType> serverScannerTypes = PlantStructureFactory.ServerScannerTypes;

            DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.ServerScannerType serverScannerTypeCheck = new DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.ServerScannerType(t);
            serverScannerTypes.Add(serverScannerTypeCheck);
            PluginAPI.Logger.Internal.LogDebugMessage("RobView", "PluginLoader added ServerScannerType: {0}", t.Name);
        }

        private static void AddRobotControllerScannerType(Type t)
        {
            System.Collections.Generic.List<RobotControllerScannerType> robotControllerScannerTypes = PlantStructureFactory.RobotControllerScannerTypes;

            DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.RobotControllerScannerType robotControllerScannerTypeCheck = new DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.RobotControllerScannerType(t);
            robotControllerScannerTypes.Add(robotControllerScannerTypeCheck);
            PluginAPI.Logger.Internal.LogDebugMessage("RobView", "PluginLoader added RobotScannerScannerType: {0}", t.Name);
        }

        private static void AddIPSScannerType(Type t)
        {
            System.Collections.Generic.List<IPSScannerType> ipsScannerTypes = PlantStructureFactory.IPSScannerTypes;

            DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.IPSScannerType ipsScannerTypeCheck = new DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types.IPSScannerType(t);
            ipsScannerTypes.Add(ipsScannerTypeCheck);
            PluginAPI.Logger.Internal.LogDebugMessage("RobView", "PluginLoader added IPSScannerType: {0}", t.Name);
        }
        #endregion
    }
}
