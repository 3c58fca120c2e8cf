using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers {
    /// <summary>
    /// Helper class for debugging
    /// </summary>
    internal sealed class CapiDebug
    {
        /// <summary>Used for defining the maximum trace depth of inner exceptions.</summary>
        private static TraceSwitch InnerExceptionMaxDepth = new System.Diagnostics.TraceSwitch("capi_inner_exception", "Controls the max depth of InnerException traces");

        /// <summary>Initialization flag</summary>
        private static bool _initialized = false;

        /// <summary>Traces an exceptions to debug output. This is only active on DEBUG-builds.</summary>
        public static void TraceException( Exception ex, string category )
        {
#if TRACE

            StringBuilder sb = new StringBuilder( 256 );
            TraceException( ex, category, 0, sb );
#endif
        }

        /// <summary>
        /// Initializes the Capi configuration before the controller is connected.
        /// </summary>
        internal static void Init()
        {
            if( _initialized ) return;
			RobotStudio.Services.RobApi.RobApiSettings.TraceCommands |= CapiConfig.Instance.TraceRobAPI;
            _initialized = true;
        }

        /// <summary>Traces exceptions recursively.</summary>
        [Conditional("DEBUG")]
        private static void TraceException( Exception ex, string category, int currentDepth, 
            StringBuilder sb )
        {
            sb.Append(" Exception: " );
            sb.Append( ex.GetType().Name );

            sb.Append("\r\n");
            sb.Append( "Thread: " );
            sb.Append(Thread.CurrentThread.GetHashCode());

            sb.Append("\r\n");
            sb.Append( "Message: ");
            sb.Append(ex.Message);

            sb.Append("\r\n");
            sb.Append("At: ");
            sb.Append(ex.StackTrace);
            sb.Append("\r\n");

            if( currentDepth <= (int)InnerExceptionMaxDepth.Level )
            {
                Exception ie = ex.InnerException;
                if( null != ie ) 
                    TraceException(ie, category, currentDepth + 1, sb);
            }
        }
    }
}
