/////////////////////////////////////////////////////////////////
//  type mapping info: ici <-> c# <-> matlab
//  General types:
//      uint8   <-> byte    : :byte
//      uint16  <-> ushort  : :uint16
//      uint32  <-> uint    : :uint32
//      int32   <-> int     : :int32
//      float   <-> float   : :single
//      char    <-> byte[]  : :uint8
//      bool    <-> [2]     : :logical
//      void*   <-> [3]     : :void
//      struct  <-> [3]     : :void
//      dbl_t   <-> double  : :double
//      long    <-> long    : :int64
//      long    <-> long    : :uint64
// generic rules: 
// - a struct which might wary in size and is passed by address use [3]
// - a struct which could be serialized as values could be composed of the basic types.
// - uint if 'unsigned int' | ushort if 'unsigned short' | uint8 if 'unsigned char'  
// Notes
// [1] ImportationIssue.aspx
// The string GUIDs are compared using a byte-for-byte comparison. Characters that are considered identical by a culture-sensitive comparison might not be considered identical by a byte-for-byte comparison. For example, the characters A and Å (U+212B ANGSTROM SIGN) are considered the same in some cultures, but not in others. 
// For that reason, you can get different byte representations (and therefore different GUIDs) for apparently identical strings. 
// To prevent that result, you can provide the string GUIDs normalized by the C normalization described in Unicode Standard Annex #15: Unicode Normalization, or you can avoid strings in favor of integers.
// [2] MarshalingBoolean.aspx
// Boolean field B of a structure will be 4 bytes wide in unmanaged code, while the default Boolean marshaling is to a single byte. 
// To force the appropriate size, you can add this attribute to the Boolean field: 
//      <MarshalAs(UnmanagedType.Bool)>
// [3] use nint : MarshalingClassesStructures.aspx
// When a structure will be accessed through a pointer from both managed and unmanaged code, use 
//      <StructLayout(LayoutKind.Sequential)>
// With parameters, use System.IntPtr (IntPtr in C#) to describe that pointer in the managed structure, and use the actual structure only in the unmanaged version.
// [4] DateTimeMarshaling.aspx
// There are no direct methods in Marshal to support DateTime marshaling. 
// However, two complementary approaches are possible:
// 1. You can marshal the value as an OLE date, which is accomplished by adding [MarshalAs(UnmanagedType.Date)] to the managed field. 
//  The DateTime value will then be automatically converted to an OLE date (the form of date used in Microsoft® Visual Basic® 6.0) and stored in an 8-byte field.
// 2. If you want to express the value in any other way, declare a property that converts the value back and forth by using standard mathematical and string operations, and marshal the value stored in the private field.
/////////////////////////////////////////////////////////////////

using System;
using System.Runtime.InteropServices;
using System.Text;

// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global
namespace ici {

    /// <summary>
    /// Interface (P/Invokes) into Native ici_lib functions.
    /// </summary>
    internal class native {
        
        #region *** FIELDS ***********************************************

        /// <summary>
        /// Every entry point below is resolved from this library at first call.
        /// </summary>
        private const string native_ici_dll = "ici.dll";

        /// <summary>
        /// Flag bits of a changed parameter number that mark a filter or linear-curve value; the
        /// bits below them give the index.
        /// </summary>
        internal enum IpsObjectIndex : uint {
            FilterBase = 0x10000,
            LinearCurveBase = 0x20000
        }

        /// <summary>
        /// First argument of IciService.ICI_CMD_DEVICE_INFO.
        /// </summary>
        internal enum IciDeviceInfoGroup : byte {
            DevicesWithTypeName = 1
        }

        #endregion

        #region *** METHODS **********************************************
        #region    *** CONFIGURATION ***

        /// <summary>
        /// Registers the log, error-log and event callbacks. The delegates passed here must be kept
        /// referenced by the caller for as long as the native side may call them, or the collector
        /// may free them.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ici_initialize(
            log_cbd log_cb,         // __cdecl* log_cbd
            elog_cbd elog_cb,       // __cdecl* elog_cbd 
            event_cbd event_cb);    // __cdecl* event_cbd


        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ici_allow_dataloss(
            bool allow);            // ( _In_ int allow	)

        /// <summary>
        /// Returns the connection id that ici_remove_connection later takes.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern byte ici_create_connection(
            byte[] server,          // _In_opt_ const char * server, 
            sbyte[] port_name,      //  _In_ const char * port_name, 
            sbyte[] address);       //  _In_ const char * address );
        

        /// <summary>
        /// Native calls returning IntPtr give an error message string, or zero on success; callers
        /// hand it to util.LogIciRes or ThrowIciRes.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_remove_connection(
            byte[] server,          // _In_opt_ const char * server, 
            byte connection_id);    // _In_ uchar8 connection_id		
        
        
        /// <summary>
        /// The size arguments tell the native side the capacity of each StringBuilder, so each must
        /// be allocated with at least that capacity.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ici_client_access_path(
            byte[] server,              // _In_opt_ cstr8 server, 
            StringBuilder portname,     // _Out_ char * portname, 
            ref int portname_sz,        // _In_ int * portname_sz, 
            StringBuilder address,      // _Out_ char * address, 
            ref int address_sz );       // _In_ int * address_sz )
        
            
        #endregion
        #region    *** INFORMATIONAL ***

        /// <summary>
        /// rsp_size is read as the buffer capacity and written back with the number of bytes the
        /// response used.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_execute(
            byte[] server,          // _In_ const char * server,
            int cmd_code,           // _In_ int cmd_code,
            sbyte[] cmd_fmt,        // _In_ const char * cmd_fmt,
            IntPtr[] argv,          // _In_ argv
            sbyte[] rsp_fmt,        // _In_opt_ const char * rsp_fmt,
            IntPtr rsp_buf,         // _Inout_ void * rsp_buf,
             [In, Out] ref int rsp_size); // _Inout_ int * rsp_size )

        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_module_info(
            byte[] server,          //  _In_opt_ const char * server,
            modinfo_cbd callback,   //  _In_ ici_modinfo_cbd callback,
            IntPtr cookie);         //  _In_opt_ void * cookie )


        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_module_info_ex(
            byte[] server,          //  _In_opt_ const char * server,
            modinfo_ex_cbd callback,//  _In_ ici_modinfo_ex_cbd callback,
            IntPtr cookie);         //  _In_opt_ void * cookie )


        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_flist_info(
            byte[] server,          // _In_opt_ const char * server,
            flist_cbd callback,     // _In_ ici_flist_cbd callback,
            IntPtr cookie);         // _In_opt_ void * cookie )
      
        
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_client_list(
            byte[] server,          // _In_opt_ cstr8 server,
            client_list_cbd callback,//  _In_ ici_client_list_cbd callback,
            IntPtr cookie);         //  _In_opt_ void * cookie )


        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_port_list(
            byte[] server,          // _In_opt_ const char * server,
            bool do_who,            // _In_ int do_who,
            port_list_cbd callback, //  _In_ ici_port_list_cbd callback,
            IntPtr cookie);         //  _In_opt_ void * cookie )
        
        #endregion
        #region    *** SUBSCRIPTIONS ***

        /// <summary>
        /// Same lifetime rule as ici_initialize: the three delegates must stay referenced while
        /// subscriptions can fire.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ici_ips_initialize(
            dev_create_cb creat_cb, // __cdecl* dev_create_cb
            par_change_cb par_cb,   // __cdecl* par_change_cb
            sig_change_cb sig_cb);  // __cdecl* sig_change_cb
                
        
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint ici_subscription_rate(
            uint request_rate_ms);      // _In_ uint32 request_rate_ms

        /// <summary>
        /// data_buf must stay valid and unmoved while the multicast callback can still write into
        /// it.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ici_misc_mcast_subscribe(
            int code,                   // _In_ int code,
            sbyte[] fmt,                // _In_ const char * fmt,
            ici_misc_mcast_cb misc_cb,  // _In_ ici_misc_mcast_cb misc_cb,
            IntPtr data_buf,            // _In_ void * data_buf, 
            int buf_size,               // _In_ int buf_size, 
            IntPtr cookie);             // _In_opt_ void * cookie );

        #endregion
        #region    *** DIAGNOSTICS ***
        
        /// <summary>
        /// The struct is filled in place; its two pointer fields refer to native strings.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_config_info(
            byte[] server,          // _In_opt_ const char * server,
            ref config_info result );   //  _Out_ ici_config_info_t * result );

        #endregion
        #region    *** DATAACCESS ***

        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_device_list(
            byte[] server,          // _In_opt_ const char * server,
            device_list_cbd callback, //_In_ ici_device_list_cbd callback,
            IntPtr cookie);         //_In_opt_ void * cookie )


        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_signal_list(
            byte[] server,          //  _In_opt_ cstr8 server,
            sbyte[] devname,        //  _In_ const char * devname,
            signal_list_cbd callback,//  _In_ ici_signal_list_cbd callback,
            IntPtr cookie);         //   _In_opt_ void * cookie );

        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ici_unit_list(
            unit_list_cbd callback, //   _In_ ici_unit_list_cbd callback,
            IntPtr cookie);         //  _In_opt_ void * cookie )

        #endregion
        #region    *** P/L-CONNECTION ***

        /// <summary>
        /// Takes a server id byte, not a path string as the neighbouring calls do.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ushort ici_find_or_create_device(        
            byte server,     //  _In_ uchar8 server,
            sbyte[] devpath);  //  _In_ const char * devpath );
        
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_signal_subscribe(         
            byte server,                // _In_ uchar8 server,
            ushort device,              // _In_ uint16 device,
            uint signo,                 // _In_ uint32 signo,
            bool subscribe );           // _In_ int subscribe  )

        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ici_read_signal(      
            byte[] server,          // _In_opt_ const char * server,
            sbyte[] dev_name,        // _In_ const char * dev_name, 
            uint signo,             // _In_ uint32 signo,
            out double value);      // _Out_ double * value);

        /// <summary>
        /// trig may be zero when no trigger is given.
        /// </summary>
        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ici_write_signal(      
            byte[] server,          // _In_opt_ const char * server,
            sbyte[] dev_name,        // _In_ const char * dev_name, 
            uint signo,             // _In_ uint32 signo,
            ref double value,       // _In_ double * value);
            IntPtr trig);           // _In_opt_ uint8 * trig );
        
        #endregion 
        #region    *** PARAMETERS ***

        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_lcm_list(
            byte[] server,  //  _In_opt_ cstr8 server,
            lcm_list_cbd callback,   //  _In_ ici_lcm_list_cbd callback,
            IntPtr cookie);     //  _In_opt_ void * cookie )

        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ici_lcm_read(
            byte[] server,  //  _In_opt_ cstr8 server,
            uint index,         //  _In_ uint32 index,
            out double value);  //  _Out_ double * value );

        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_lcm_reset(
            byte[] server,  //  _In_opt_ cstr8 server,
            uint index );       //  _In_ uint32 index )

        [DllImport(native_ici_dll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr ici_conn_list(
            byte[] server,          //  _In_opt_ cstr8 server,
            sbyte[] devName,        //  _In_ const char * devName,
            conn_list_cbd callback, //  _In_ ici_conn_list_cbd callback,
            IntPtr cookie);         //  _In_opt_ void * cookie )
        #endregion
        #endregion
        
        #region    *** CALLBACK DEFINITIONS ***

        #region *** CONFIGURATION ***
        
        //void __cdecl	(*log_cbd)		(ici_svr_ptr_t server, dbl_t ftime, int severity, const char * source, const char * message);
        //void __cdecl	(*elog_cbd)		(ici_svr_ptr_t server, dbl_t ftime, int unit, int type, int code, int argc, const char **argv);
        //void __cdecl	(*event_cbd)	(ici_svr_ptr_t server, ici_server_event_t evt);
        
        //-------------------------------------------------------------------------------------------------                             
        // Callback function types: If you are passing .NET objects to unmanaged
        // code, you should allocate the memory explicitly from unmanaged code and use .NET types
        // that can be marshaled to the unmanaged types expected by the function. 
        // Or use .NET objects in unmanaged code 
        // by passing references to the objects using a GCHandle.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void log_cbd(IntPtr server, double ftime, int severity, IntPtr source, IntPtr message);
        /// <summary>
        /// argc gives how many entries the argv pointer holds.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void elog_cbd(IntPtr server, double ftime, int unit, int type, int code, int argc, IntPtr va_list);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void event_cbd(IntPtr server, int evt);
        #endregion
        
        #region *** DATAACCESS ***

        // typedef void __cdecl ici_flist_cbd(const char* name, uint16 itemsize, uint16 listsize, uint16 usedsize, void* cookie);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void flist_cbd(
            IntPtr name,            // _In_ const char * name
            ushort itemsize,        // _In_ uint16 itemsize,
            ushort listsize,        // _In_ uint16 listsize,
            ushort usedsize,        // _In_ uint16 usedsize,
            IntPtr cookie);         // _In_opt_ void * cookie );

        /// <summary>
        /// The native side reports fixed as an int, read here as a four-byte bool.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void device_list_cbd(
            IntPtr dev_name,
            bool isfixed,
            uint status,
            IntPtr cookie);
        #endregion

        #region *** CONFIGURATION ***

        // typedef void __cdecl ici_modinfo_cbd( const char * name, int category, uint16 major, uint16 minor, uint16 revision, uint16 build, void * cookie);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void modinfo_cbd(
            IntPtr name,            //  _In_ const char * name	/* module name						*/,
            int category,           //         int category	/* module category					*/,
            ushort major,           //        uint16 major		/* major version part				*/,
            ushort minor,           //        uint16 minor		/* minor version part				*/,
            ushort revision,        //        uint16 gitver	/* how many commits to source code	*/,
            ushort build,           //        uint16 build		/* build version part				*/,
            IntPtr cookie);         //        void * cookie		/* info pointer from collective off	*/

        // typedef void __cdecl ici_modinfo_ex_cbd( const char * name, int category, uint32 parent_listpos, uint16 major, uint16 minor, uint16 revision, uint16 build, const char * label, uint32 buildtime, const char * vendor_name, uint32 vendor_id, const char * article_no, uint32 serial_no, void * cookie); 
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void modinfo_ex_cbd(
            IntPtr name,            // _In_ const char * name,
            int category,           // _In_ int category,
            uint parent_listpos,    // _In_ uint32 parent_listpos,
            ushort major,           // _In_ uint16, major,
            ushort minor,           // _In_ uint16, minor,
            ushort revision,        // _In_ uint16 revision,
            ushort build,           // _In_ uint16 build,
            IntPtr label,           // _In_ const char * label,
            uint buildtime,         // _In _In_ uint32 buildtime,
            IntPtr vendor_name,     // _In_ const char * vendor_name,
            uint vendor_id,         // _In_ uint32 vendor_id,
            IntPtr article_no,      // _In_ const char * article_no,
            uint serial_no,         // _In_ uint32 serial_no,
            IntPtr cookie);         // _In_opt_ void * cookie )
        
        // typedef void __cdecl ici_client_list_cbd( uchar8 connection_id, mstime_t connection_up_duration, const char * host_portname, const char * server_address, int is_connected, void * cookie);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void client_list_cbd(
            byte connection_id,     // _In_ uchar8 connection_id,
            uint connection_up_duration, // _In_ mstime_t connection_up_duration,
            IntPtr host_port,        // _In_ const char * host_portname,
            IntPtr server_address,   // _In_ const char * server_address,
            bool connected,          // _In_ int is_connected,
            IntPtr cookie);         // _In_opt_ void * cookie
        
        // typedef void __cdecl ici_port_list_cbd( const char* network_name, const char * host_portname, const char * host_address, const char * server_address, void * cookie );
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void port_list_cbd(
            IntPtr network_name,     // _In_ const char * network_name,
            IntPtr host_port,        // _In_ const char * host_portname,
            IntPtr host_address,     // _In_ const char * host_address,
            IntPtr server_address,   // _In_ const char * server_address,
            IntPtr cookie);         // _In_opt_ void * cookie ) 
   
        #endregion

        # region *** SUBSCRIPTIONS ***
        
        /// <summary>
        /// Called by the native side when a device is created for a subscription.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void dev_create_cb( 
            IntPtr server,    // _In_ ici_cmd_chn_t* ctx,
            IntPtr devname,     // _In_ const char * devname, 
            bool isfixed,       // _In_ int fixed,
            uint status);       // _In_ int status);

        // typedef void __cdecl ici_par_change_cb( const char * devname, uint parno, dbl_t value, dbl_t ftime);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void par_change_cb( 
            IntPtr server,  // _In_ ici_cmd_chn_t* ctx,
            IntPtr devname,   // _In_ const char * devname,
            uint parno,       // _In_ uint parno, 
            double value,     // _In_ dbl_t value, 
            double ftime);    // _In_ dbl_t ftime);

        //typedef void __cdecl ici_sig_change_cb( const ici_ips_state_t * list, uint count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void sig_change_cb( 
            IntPtr list_ptr,     // _In_  const ici_ips_state_t * list,
            uint count);        // _In_ uint count);

        #endregion

        #region   *** PL-CONNECTION ***
        /// <summary>
        /// Field order and types must match the native ici_signal_info_t, since the struct is
        /// passed by reference.
        /// </summary>
        internal unsafe struct signal_info {
            /// <summary>
            /// Values are flag bits; 0x80 and 0x40 mark read-only and read-write parameters, and
            /// zero marks a plain signal.
            /// </summary>
            public enum signal_type {
                signal      = 0x00,
                ro_param    = 0x80,
                rw_param    = 0x40,
            }
            public signal_type type;  
            public uint signo;      	
            public uint unit;           
            public double value;	    
            public double dflt_val;	
            public double min_val;   	
            public double max_val;
        }
        
        // typedef void __cdecl ici_signal_list_cbd( const char * signame, const ici_signal_info_t * info, PVOID cookie);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void signal_list_cbd(   
            IntPtr signame,                     // _In_ const char * signame,
            ref signal_info sig_info,              // _In_ const ici_signal_info_t * sig_info,
            IntPtr cookie);                     // PVOID cookie );

        // typedef void __cdecl ici_unit_list_cbd( uint32 code, const char * text, ici_unit_vt_t unit_vt_t, void * cookie );
        internal enum unit_vt { vt_float, vt_long, vt_bool }
        /// <summary>
        /// The unit type maps by position: vt_float is 0, vt_long 1, vt_bool 2.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void unit_list_cbd(   
            uint code,              // _In_ uint32 code,
            IntPtr text,            // _In_ const char * text, 
            unit_vt type,           // _In_ ici_unit_vt_t unit_vt_t,
            IntPtr cookie);         // _In_ void * cookie )

        // typedef void __cdecl ici_ics_misc_mcast_cb( PVOID server, int data_sz, PVOID cookie )
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void ici_misc_mcast_cb (
            IntPtr server,          // _In_opt_ const char * server,
            int data_sz,            // _In_ int data_sz,
            IntPtr cookie);         // _In_opt_ void * cookie );
        #endregion

        #region   *** PARAMETER ***

        /// <summary>
        /// Called once per list entry, with the cookie given to ici_lcm_list.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void lcm_list_cbd(          
            IntPtr dev_name,        // _In_ const char * dev_name, 
            uint signo,             // _In_ uint32 signo, 
            IntPtr mode,            // _In_ const char * mode, 
            IntPtr variant,         // _In_ const char * variant, 
            double limit,           // _In_ double limit, 
            uint unit,              // _In_ uint32 unit, 
            IntPtr cookie);         // _In_  void * cookie )

        // typedef void __cdecl ici_conn_list_cbd( const char * connectionName, const char * devName, uint32 signo, void * cookie);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void conn_list_cbd(
            IntPtr connectionName,      // _In_ const char * connectionName, 
            IntPtr devName,             // _In_ const char * devName, 
            uint signo,                 // _In_ uint32 signo, 
            IntPtr cookie);             // _In_ void * cookie)
        #endregion
        
        #region   *** CONFIGURATION ***
        /// <summary>
        /// Field order must match ici_config_info_t because ici_config_info writes into it
        /// directly.
        /// </summary>
        internal unsafe struct config_info {
            public ushort files_loaded;
            public ushort files_failed;
            public ushort items_loaded;
            public ushort curfile_linenumber;
            public ushort curfile_itemcount;
            public ushort load_complete;
            public IntPtr curfile_filename;       
            public IntPtr curfile_waiting4;
        }
        #endregion

        #endregion
    }
}
