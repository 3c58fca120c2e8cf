/*
 * Command-line client that parses options with Mono.Options, checks them, makes sure a RobView
 * process is running (starting it from a configurable path if not), polls its control service
 * until it reports ready, then sends one RobViewData request through the WCF ControlServiceClient
 * and prints the reply. Main fixes the order: settings are read first so a configured path is in
 * place before StartRobView uses it, and any validation failure shows help and returns before a
 * process is started or the service is contacted. Failures are reported only as console text,
 * since Main returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using Mono.Options;
using RvControlCmd.RemoteAPI;

namespace RvControlCmd {
    public class Program {

        /// <summary>
        /// Default install path; ReadSettingsFile replaces it when the RobViewPath app setting is
        /// non-blank, which is why it is a mutable static.
        /// </summary>
        private static string ROBVIEW_PATH = @"C:\Program Files (x86)\DRAVEVIO Robotics\RobView5\DRAVEVIO.Robotics.Paint.RobView.exe";

        private static void Main(string[] args) {
            ReadSettingsFile();
            int operation = -1;
            string pluginToStart = null;
            string machineToSelect = null;
            string brushFileToOpen = null;
            string brushDevice = null;
            string activationData = null;
            string windowSizeString = null;
            string windowLocationString = null;
            // The -1 values mark "not given"; only operation 50 overwrites them, so every other
            // request sends them unchanged.
            Point windowLocation = new Point(){x=-1, y=-1};
            Size windowSize = new Size() { width = -1, height = -1 };
            
            string user = null;
            string password = null;
            string remoteUser = null;
            
            bool show_help = false;
            
            // Each handler stores its value in a local; a trailing "=" makes the value mandatory.
            // Operation is typed int, so a non-numeric value such as "-o abc" makes Parse throw
            // the OptionException caught below.
            var p = new OptionSet() {
                { "o|operation=", "the {number} of the operation you want to do\n 1 = Show Plugin\n" +
                                  "2 = Set RobView topmost\n3 = clear RobView topmost\n" +
                                  "5 = logout user\n6 = Change remote user\n" +
                                  "50 = Set size and location of RobView (when running RobView in Integration Mode)\n" +
                                  "99 = Close RobView", 
                    (int o) => operation = o },
                { "p|pluginToStart=", "The name of the plugin you want to start",
                    pp => pluginToStart = pp},
                {"m|machineToSelect=", "The name of the machine you want to select",
                    m=>machineToSelect=m},
                {
                "bf|brushFileToOpen=", "The name of the brush file you want to open", (m) => brushFileToOpen = m
                },
                {
                    "bd|brushDevice=", "The brush device you want to open in the plugin",
                    m=>brushDevice=m
                    
                },
                { "d|activationData=", "The activation data to send to the plugin you are starting", 
                    m=>activationData=m
                    
                },
                { "u|user=", "RobView user to login", 
                    m=>user=m
                    
                },
                { "up|userPassword=", "Password of RobView user to login", 
                    m=>password=m
                    
                },
                { "ur|remoteUser=", "Remote user, username that will show up in the changelog", 
                    m=>remoteUser=m
                    
                },
                { "ws|windowSize=", "The size of the RobView window as to integers e.g. \"100,100\" no space between comma and second number (when running RobView in Integration Mode)",
                    m=>windowSizeString=m
                    
                },
                {"wl|windowLocation=", "The location of the RobView window as to integers e.g. \"100,100\" no space between comma and second number. 0,0 is the top left corner (when running RobView in Integration Mode)",
                    m=>windowLocationString=m
                    
                },
                { "h|help", 
                    "show this message and exit",
                    v => show_help = v != null },
            };

            List<string> extra;

            try {
                 // Parse returns the arguments it did not recognise as options.
                 extra = p.Parse(args);
            }
            catch (OptionException e) {
                Console.Write("RvControlCmd: ");
                Console.WriteLine(e.Message);
                ForHelp();
                return;
            }

            // Stray positional arguments end the run with only the short hint, not the full help.
            if (extra.Count > 0) {
                ForHelp();
                return;
            }
            
            // A request needs an operation, a machine, or both user and password. For example "-u
            // bob" alone passes neither test and triggers help.
            if (operation == -1 && machineToSelect == null && MissingUserAndPassword(user, password)) {
                Console.WriteLine("Need to provide a operation, MachineToSelect or username and password");
                show_help = true;
            }
            if (operation == 50) {
                if (string.IsNullOrWhiteSpace(windowSizeString) || string.IsNullOrWhiteSpace(windowLocationString)) {
                    Console.WriteLine("Need to provide windowSize and Location when using command 50");
                    show_help = true;
                }
                else {
                    int x;
                    int y=0;
                    // On a parse failure x and y come back as 0 and are still copied, but
                    // show_help stops the run before they are sent.
                    if (!ParseString(windowLocationString, out x, out y)) {
                        Console.WriteLine("Could not parse windowlocation, should be integers \"0,0\" remember no space");
                        show_help = true;
                    }
                    windowLocation.x = x;
                    windowLocation.y = y;
                    
                    if (!ParseString(windowSizeString, out x, out y)) {
                        Console.WriteLine("Could not parse windowSizeString, should be integers \"0,0\" remember no space");
                        show_help = true;
                    }
                    windowSize.width = x;
                    windowSize.height = y;
                }
            }
            // Reached for -h as well as for errors; help returns before RobView is looked for or
            // started.
            if (show_help) {
                ShowHelp(p);
                return;
            }
            // Start RobView only if no matching process exists; an already-running instance is
            // reused.
            if (!RobViewRunning()) {
                if (!StartRobView()) {
                    return;
                }
            }
            // Runs even right after a fresh start, because the process can be idle before its
            // control service is listening.
            if (!WaitForRobViewToBeReady()) {
                Console.WriteLine("Could not find the Control Service running in RobView. Check 'DRAVEVIO.Robotics.Paint.RobView.exe.config' for StartCmdControlService set to 'True' ");
                return;
            }
            

            // A new client, separate from the one used for polling.
            var controlSvr = new ControlServiceClient();

            RobViewData data = new RobViewData() {Operation = operation, MachineToSelect = machineToSelect, PluginToStart = pluginToStart, BrushDevice = brushDevice, BrushFileToOpen = brushFileToOpen, ActivationData = activationData, WindowLocation = windowLocation, WindowSize = windowSize, User = user, Password= password, RemoteUser = remoteUser};

            // Only the reply's Message is printed; its Result code is not checked. Transport
            // errors land in the catch and are printed with their stack trace.
            try {
                var result = controlSvr.SendOperation(data);
                Console.WriteLine(result.Message);
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
           

        }

        /// <summary>
        /// True when either value is null; an empty string counts as given.
        /// </summary>
        private static bool MissingUserAndPassword(string user, string password) {
            if (user == null || password == null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts exactly two comma-separated integers: "100,200" gives x=100, y=200; "1,2,3" or
        /// "100" give false. Negative numbers parse too.
        /// </summary>
        private static bool ParseString(string windowLocationString, out int x, out int y) {
            x = 0;
            y = 0;
            string[] p = windowLocationString.Split(',');
            if (p.Length != 2) {
                return false;
            }
            if (!int.TryParse(p[0], out x)) {
                return false;
            }

            if (!int.TryParse(p[1], out y)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads appSettings from this tool's own .exe.config; a missing or blank entry keeps the
        /// built-in path.
        /// </summary>
        private static void ReadSettingsFile() {
            var path = ConfigurationManager.AppSettings["RobViewPath"];
            if (!string.IsNullOrWhiteSpace(path)) {
                ROBVIEW_PATH = path;
            }
            
        }

        private static bool CheckUserIsAdmin() {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            return principal.IsInRole(WindowsBuiltInRole.Administrator);

        }

        /// <summary>
        /// Polls ReadyForCommand about every 100 ms on one client, replaced when it faults, and returns true at the first
        /// true reply. Each failed call also adds one to the count. Endpoint-not-found and timeout
        /// errors sleep before the retry, so the startup wait tops out near 1.1 s. The inner loop
        /// gives up after 200 polls, about 20 s.
        /// </summary>
        private static bool WaitForRobViewToBeReady() {
             RemoteAPI.ControlServiceClient controlSvr = new ControlServiceClient();
           bool wait = false;
           int count = 0;
           while (!wait) {
               // The count is shared by successful polls and failed calls, so this outer limit is
               // reached only after exceptions push it past 10.
               if (count > 10) {
                   return false;
               }
               // A faulted WCF channel cannot be reused, so it is aborted and a fresh client
               // created before the next attempt.
               if (controlSvr.State == CommunicationState.Faulted) {
                   controlSvr.Abort();
                   controlSvr = new ControlServiceClient();
               }
               try {
                   while (wait == false) {
                       // A false reply keeps this loop polling; only a true reply ends both loops.
                       wait = controlSvr.ReadyForCommand();
                       if (count > 200) {
                           return false;
                       }
                       Thread.Sleep(100);
                       ++count;
                   }
               }
               catch (EndpointNotFoundException e) {
                   {
                       ++count;
                       Thread.Sleep(100);
                   }
               }
               catch (ConfigurationErrorsException e) {
                   Console.WriteLine(e.Message);
                   Console.WriteLine("There are errors in the config file");
                   ++count;
               }
               catch (CommunicationException e) {
                   Console.WriteLine(e.Message);
                   Console.WriteLine("Error trying to contact robview, please try again");
                   ++count;
               }
               catch (TimeoutException e) {
                   ++count;
                   Thread.Sleep(100);
               }
           }
           return true;
        }


        /// <summary>
        /// Matches any process whose name starts with the RobView executable name, so differently
        /// suffixed variants count as running too.
        /// </summary>
        private static bool RobViewRunning() {
            Process[] procs = Process.GetProcesses();
            int i = procs.Where(p => p.ProcessName.StartsWith("DRAVEVIO.Robotics.Paint.RobView")).Count();
            return i > 0;
        }

        private static bool StartRobView() {
            try {
                // Checked first so a wrong path gives a hint to edit the config instead of a
                // Process.Start exception.
                if (!File.Exists(ROBVIEW_PATH)) {
                    Console.WriteLine("Could not find file at: {0}", ROBVIEW_PATH);
                    Console.WriteLine("If Robview is in another location update the 'RvControlCmd.exe.config' config file");
                    return false;
                }
                var p = Process.Start(ROBVIEW_PATH);
                // Blocks until the new process's message loop is idle; it throws for a process
                // without a GUI, which the catch below turns into false.
                p.WaitForInputIdle();

                return true;
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }


        private static void ForHelp() {
            Console.WriteLine("Try `RvControlCmd --help' for more information.");
        }

        /// <summary>
        /// WriteOptionDescriptions prints every prototype with its text, so the operation codes
        /// listed in the -o description are the user-facing list.
        /// </summary>
        private static void ShowHelp(OptionSet p) {
            Console.WriteLine("Usage: RvControlCmd [OPTIONS]+");
            Console.WriteLine("Options:");
            p.WriteOptionDescriptions(Console.Out);
            
        }
    }
}
