/*
 * Sends commands to native code through ici_execute. A request object is flattened into a format
 * string, with one letter per value (b, w, u, i, f, d, s), and an array of pointer-sized
 * arguments; a response template is turned into a matching format string. The native side fills a
 * 2000-byte buffer, which is decoded back into the template by walking it with a byte cursor.
 * execute hands over to execute1, which normalizes the arguments and frees the pinned handles;
 * execute1 calls execute2, which builds the formats, pins the buffer, calls the native function
 * and decodes the result. The returned string is an error message, and null means success.
 * Multicast subscriptions reuse the same format and decode path for data that native code pushes
 * through a callback.
 */
namespace ici
{
  using System;
  using System.Reflection;
  using System.Runtime.InteropServices;

  public class cmd
  {
    /// <summary>
    /// These two results are returned as-is, but execute does not log them.
    /// </summary>
    public const string false_return = "false returned";
    public const string cmd_not_found = "cmd not found";

    public delegate void mcast_delegate( IciNode server, object mcast );

    /// <summary>
    /// Overlapping fields reinterpret the bits of an int as a float without any numeric conversion;
    /// _double_union does the same for long and double.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct _float_union
    {
      [FieldOffset( 0 )]
      public int ival;
      [FieldOffset( 0 )]
      public float fval;
    }
    [StructLayout(LayoutKind.Explicit)]
    private struct _double_union
    {
      [FieldOffset( 0 )]
      public long ival;
      [FieldOffset( 0 )]
      public double fval;
    }

    /// <summary>
    /// A null format marks failure and stays null. Booleans travel as "i", and enums map by their
    /// underlying type code. Any other type, a null type included, clears the format.
    /// </summary>
    private static void add_fmt( System.Type type, ref string cmd_fmt )
    {
      if (cmd_fmt != null)
      {
        switch (Type.GetTypeCode( type ))
        {
          case TypeCode.Byte: cmd_fmt += "b"; break;
          case TypeCode.UInt16: cmd_fmt += "w"; break;
          case TypeCode.UInt32: cmd_fmt += "u"; break;
          case TypeCode.Int32:
          case TypeCode.Boolean: cmd_fmt += "i"; break;
          case TypeCode.Single: cmd_fmt += "f"; break;
          case TypeCode.Double: cmd_fmt += "d"; break;
          case TypeCode.String: cmd_fmt += "s"; break;
          default: cmd_fmt = null; break;
        }
      }
    }
    private static string make_rspfmt( object cmd_arg )
    {
      string cmd_fmt = "";
      // A null template yields "", meaning no response is expected and no buffer is allocated.
      if (cmd_arg != null)
        make_rspfmt( cmd_arg, ref cmd_fmt );
      return cmd_fmt;
    }
    /// <summary>
    /// Builds the format recursively. A struct contributes its fields in order; a one-element array
    /// means "repeat until the data ends" and adds "+"; a longer array is a fixed sequence.
    /// Examples: { ushort x4, string } gives "wwwws"; wrapping it in a one-element array gives
    /// "+wwwws"; typeof(minfo[]) becomes a one-element minfo array and also gives "+wwwws".
    /// </summary>
    private static void make_rspfmt( object cmd_arg, ref string cmd_fmt )
    {
      if (cmd_arg != null)
      {
        System.Type type = cmd_arg.GetType();
        if (type.IsPrimitive || type.IsEnum || type == typeof( System.String ))
        {
          cmd.add_fmt( type, ref cmd_fmt );
        }
        else if (type.IsValueType)
        {
          foreach (FieldInfo f in type.GetFields())
            cmd.make_rspfmt( response_normalize( f.FieldType ), ref cmd_fmt );
        }
        else if (type.IsArray)
        {
          System.Array array = (System.Array)cmd_arg;
          if (array.Length == 1)
          {
            // Only one repeat marker is allowed; a second "+" makes the whole format invalid.
            cmd_fmt = (cmd_fmt.Contains( "+" ) ? null : cmd_fmt += "+");
            cmd.make_rspfmt( array.GetValue( 0 ), ref cmd_fmt );
          }
          else
          {
            foreach (object o in array)
            {
              // A fixed sequence may not contain nested arrays.
              if (o.GetType().IsArray)
                cmd_fmt = null;
              make_rspfmt( o, ref cmd_fmt );
            }
          }
        }
      }

      // A template that yields no letters is rejected as null.
      if (String.IsNullOrEmpty( cmd_fmt ))
        cmd_fmt = null;
    }

    /// <summary>
    /// Integer-like values and booleans travel directly in the pointer-sized slots. Floats, doubles
    /// and strings are copied into pinned arrays whose GCHandle replaces the value in cmd_args, so
    /// execute1 can free it after the call. A null or unsupported argument returns null at once.
    /// </summary>
    private static string make_request( object[] cmd_args, out IntPtr[] args )
    {
      args = null;
      string cmd_fmt = string.Empty;
      if (cmd_args != null)
      {
        int num_args = cmd_args.Length;
        args = new IntPtr[num_args];
        for (int i = 0; i < num_args; ++i)
        {
          object cmd_arg = cmd_args[i];
          Type type = cmd_arg != null ? cmd_arg.GetType() : null;
          add_fmt( type, ref cmd_fmt );
          switch( Type.GetTypeCode( type ) )
          {
            case TypeCode.Boolean: args[i] = (IntPtr)((bool)cmd_arg ? 1 : 0); break;
            case TypeCode.Byte: args[i] = (IntPtr)((byte)cmd_arg); break;
            case TypeCode.UInt16: args[i] = (IntPtr)((UInt16)cmd_arg); break;
            case TypeCode.UInt32: args[i] = (IntPtr)((UInt32)cmd_arg); break;
            case TypeCode.Int32: args[i] = (IntPtr)((Int32)cmd_arg); break;
            case TypeCode.Single: cmd_args[i] = GCHandle.Alloc(new float[1] { (Single)cmd_arg }, GCHandleType.Pinned); args[i] = ((GCHandle)cmd_args[i]).AddrOfPinnedObject(); break;
            case TypeCode.Double: cmd_args[i] = GCHandle.Alloc(new double[1] { (Double)cmd_arg }, GCHandleType.Pinned); args[i] = ((GCHandle)cmd_args[i]).AddrOfPinnedObject(); break;
            case TypeCode.String: cmd_args[i] = GCHandle.Alloc((sbyte[])(util.cstr)(String)cmd_arg, GCHandleType.Pinned); args[i] = ((GCHandle)cmd_args[i]).AddrOfPinnedObject(); break;
            default: return null;
          }
        }
      }
      return cmd_fmt;
    }

    private static unsafe Int32 get_int32( Byte[] data, ref uint pos )
    {
      // Reads four bytes in native byte order and moves the cursor past them.
      fixed (byte* ptr = &data[pos])
      {
        pos += 4;
        return Marshal.ReadInt32( (IntPtr)ptr );
      }
    }
    /// <summary>
    /// Decodes one value at the cursor. A string is read up to its NUL terminator, and the cursor
    /// moves by its character count plus one. A non-primitive type is decoded into a fresh template
    /// through make_response. A cursor at or past the end, or a primitive type that is not handled,
    /// sets the cursor to 0xffffffff to mark the response as corrupt.
    /// </summary>
    private static unsafe object get_rsp_val( Type type, rsp_buf buf, ref uint pos )
    {
      if (pos < buf.data_len)
      {
        if (type.IsPrimitive || type.IsEnum || type == typeof( String ))
        {
          switch (Type.GetTypeCode( type ))
          {
            case TypeCode.Byte: return buf.data[pos++];
            case TypeCode.UInt16: fixed(byte* ptr = &buf.data[pos]) { pos += 2; return (UInt16)Marshal.ReadInt16( (IntPtr)ptr ); }
            case TypeCode.Int32: return get_int32( buf.data, ref pos );
            case TypeCode.UInt32: return (UInt32)get_int32( buf.data, ref pos );
            case TypeCode.Boolean: return get_int32( buf.data, ref pos ) == 1;
            case TypeCode.Single: _float_union _float; _float.fval = Single.NaN; _float.ival = get_int32( buf.data, ref pos ); return _float.fval;
            case TypeCode.Double: fixed(byte* ptr = &buf.data[pos]) { pos += 8; _double_union _double; _double.fval = Double.NaN; _double.ival = Marshal.ReadInt64( (IntPtr)ptr ); return _double.fval; }
            case TypeCode.String: fixed(byte* ptr = &buf.data[pos]) { String str = (String)(util.cstr)(IntPtr)ptr; pos += (uint)(str.Length + 1); return str; }
          }
        }
        else
        {
          object obj = response_normalize( type );
          cmd.make_response( buf, ref pos, ref obj );
          return obj;
        }
      }

      // corrupt response!
      pos = 0xffffffff;
      return null;
    }
    private static void append_response( rsp_buf buf, ref uint pos, ref object rsp )
    {
      Type type = rsp.GetType();
      if (type.IsPrimitive || type.IsEnum || type == typeof( System.String ))
      {
        rsp = get_rsp_val( type, buf, ref pos );
      }
      else if (type.IsValueType)
      {
        // rsp holds a boxed struct, so SetValue updates that boxed copy in place and the caller
        // sees the filled fields.
        foreach (FieldInfo f in type.GetFields())
          f.SetValue( rsp, get_rsp_val( f.FieldType, buf, ref pos ) );
      }
      else if (type.IsArray)
      {
        Array array = (System.Array)rsp;
        int i, n = array.Length;
        // Each element is decoded according to the runtime type of the element already in the
        // template.
        for (i = 0; i < n; ++i)
          array.SetValue( get_rsp_val( array.GetValue( i ).GetType(), buf, ref pos ), i );
      }
      else
      {
        pos = 0xffffffff;
        rsp = null;
      }
    }

    private static string make_response( rsp_buf buf, ref object rsp )
    {
      // Success requires the cursor to end exactly at data_len. Example: 10 bytes received and 8
      // decoded gives "response larger than asked for"; a corrupt marker gives "response decode
      // failed".
      uint pos = 0;
      make_response( buf, ref pos, ref rsp );
      if (pos != buf.data_len)
      {
        if (pos < buf.data_len)
          return "response larger than asked for";
        else
          return "response decode failed";
      }
      return null;
    }
    private static void make_response( rsp_buf buf, ref uint pos, ref object rsp )
    {
      if (rsp != null)
      {
        System.Array array = rsp as System.Array;
        // A one-element array repeats until the buffer is used up. Each pass decodes into obj,
        // stores it in the last slot and, if bytes remain, grows the array by one with a fresh
        // element. Three minfo records therefore yield an array of three, and an empty buffer
        // yields a zero-length array.
        if (array != null && array.Length == 1)
        {
          object obj = array.GetValue( 0 );
          if(obj == null)
          {
            pos = 0xffffffff;
            rsp = null;
          }
          else
          {
            Type type = obj.GetType();
            if (buf.data_len == 0)
            {
              rsp = Array.CreateInstance( type, 0 );
              obj = null;
            }
            while (obj != null)
            {
              cmd.append_response( buf, ref pos, ref obj );
              array.SetValue( obj, array.Length - 1 );
              if (pos < buf.data_len)
              {
                // The next element is cloned from the one just decoded when it is an array, so the
                // inner shape is kept; otherwise it is an empty string or a new default instance.
                if (type.IsArray)
                  obj = (obj as Array).Clone();
                else if (type == typeof( String ))
                  obj = String.Empty;
                else
                  obj = Activator.CreateInstance( type );
                Array newarr = Array.CreateInstance( type, array.Length + 1 );
                Array.Copy( array, newarr, array.Length );
                rsp = array = newarr;
              }
              else
              {
                obj = null;
              }
            }
          }
        }
        else
        {
          cmd.append_response( buf, ref pos, ref rsp );
        }
      }
    }

    /// <summary>
    /// A primitive or string becomes a single value. A struct becomes its field values, with null
    /// strings replaced by "", and a struct without fields gives null. An object[] is cloned so
    /// that make_request can replace entries with GCHandles without touching the caller's array.
    /// Any other type gives null, which execute1 reports as an illegal request.
    /// </summary>
    private static object[] request_normalize( object cmd_arg )
    {
      Type type = cmd_arg.GetType();
      if (type.IsPrimitive || type == typeof( System.String ))
      {
        return new object[] { cmd_arg };
      }
      else if (type.IsValueType)
      {
        FieldInfo[] fields = type.GetFields();
        int i, n = fields.Length;
        object[] arr = (n > 0 ? new object[n] : null);

        for (i = 0; i < n; ++i)
        {
          object o = fields[i].GetValue( cmd_arg );
          if (o == null && fields[i].FieldType == typeof( String ))
            o = String.Empty;
          arr[i] = o;
        }
        return arr;
      }
      else
      {
        object[] arr = cmd_arg as object[];
        if (arr != null)
          arr = (object[])arr.Clone();
        return arr;
      }
    }
    private static object response_normalize( object rsp_arg )
    {
      // A Type becomes a template instance: an array type becomes a one-element array (repeat), a
      // string type becomes "", and any other type becomes a default instance. Arrays have their
      // elements normalized recursively, so { typeof(minfo) } becomes { new minfo() }; any other
      // object is used as the template unchanged.
      Type type = rsp_arg as Type;
      if (type != null)
      {
        if (type.IsArray)
        {
          type = type.GetElementType();
          Array arr = System.Array.CreateInstance( type, 1 );
          if (type == typeof( String ))
            arr.SetValue( String.Empty, 0 );
          rsp_arg = arr;
        }
        else if (type == typeof( String ))
        {
          rsp_arg = String.Empty;
        }
        else
        {
          rsp_arg = System.Activator.CreateInstance( type );
        }
      }
      else
      {
        System.Array arr = rsp_arg as Array;
        if (arr != null)
        {
          for (int i = 0; i < arr.Length; ++i)
            arr.SetValue( response_normalize( arr.GetValue( i ) ), i );
        }
      }
      return rsp_arg;
    }

    public static string execute( IciNode host, int command_code, object request_arg )
    {
      object response_arg = null;
      return execute( host, command_code, request_arg, ref response_arg );
    }
    public static string execute( IciNode host, int command_code, object request_arg, ref object response_arg )
    {
      string rsp = execute1( host, command_code, request_arg, ref response_arg );
      // Every error except the two sentinel strings is logged.
      if (rsp != null && rsp != false_return && rsp != cmd_not_found)
        util.LogIciRes( rsp );
      return rsp;
    }

    private static string execute1( IciNode host, int command_code, object request_arg, ref object response_arg )
    {
      // response_arg is replaced only on success; on failure the caller keeps its original value.
      object[] cmd_args = null;
      object rsp_args = null;

      // normalize and check request
      if (request_arg != null)
      {
        cmd_args = request_normalize( request_arg );
        if (cmd_args == null)
          return "illegal request arg : " + request_arg.GetType().ToString();
      }

      // normalize and check response
      if (response_arg != null)
      {
        rsp_args = response_normalize( response_arg );
        if (rsp_args == null)
          return "illegal response arg : " + response_arg.GetType().ToString();
      }

      string rsp = execute2( host, command_code, cmd_args, ref rsp_args );

      // The GCHandles that make_request put into cmd_args are freed whatever the result.
      if (cmd_args != null)
        foreach (object o in cmd_args)
          if (o is GCHandle) ((GCHandle)o).Free();

      if (rsp == null)
      {
        response_arg = rsp_args;
      }

      return rsp;
    }
    private static unsafe IntPtr get_ptr(rsp_buf buf)
    {
      if (buf != null)
      {
        fixed (byte* ptr = buf.data)
        {
          return (IntPtr)ptr;
        }
      }
      return IntPtr.Zero;
    }
    private static string execute2( IciNode host, int cmd_code, object[] cmd_args, ref object rsp_args )
    {
      IntPtr[] args;
      string cmd_fmt = make_request( cmd_args, out args );
      string rsp_fmt = make_rspfmt( rsp_args );
      if (cmd_fmt == null)
        return "illegal request args";
      if (rsp_fmt == null)
        return "illegal response args";
      // When no response is expected, no buffer is allocated and the native call gets a zero
      // pointer and length.
      rsp_buf buf = (rsp_fmt.Length > 0 ? new rsp_buf() : null);

      IntPtr dptr = IntPtr.Zero;
      GCHandle handle = new GCHandle();
      bool pinned = false;

      if (buf != null)
      {
        pinned = true;
        handle = GCHandle.Alloc( buf.data, GCHandleType.Pinned );
        dptr = handle.AddrOfPinnedObject();
      }

      // data_len goes in as the buffer capacity and comes back as the number of bytes written; the
      // buffer is pinned only for the duration of the call.
      int data_len = (dptr != IntPtr.Zero ? buf.data.Length : 0);
      IntPtr cresult = native.ici_execute( (byte[])host, cmd_code, (sbyte[])(util.cstr)cmd_fmt, args, (sbyte[])(util.cstr)rsp_fmt, dptr, ref data_len );

      if (pinned)
        handle.Free();

      string result = (String)(util.cstr)cresult;
      // A null native result string means success, and only then is the buffer decoded.
      if (result == null && buf != null)
      {
        buf.data_len = data_len;
        result = cmd.make_response( buf, ref rsp_args );
      }
      return result;
    }

    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    public static void test()
    {
      // Each response shows one template form: a flat list of values, a one-element nested list
      // meaning repeated records, a struct type, an array type and a primitive type. The requests
      // that follow are a Type object, which request_normalize rejects as an illegal request, a
      // default minfo sent as "wwwws", and no request at all.
      object response;
      response = new object[] { (ushort)0, (ushort)0, (ushort)0, (ushort)0, String.Empty };
      cmd.execute( IciClientNode.Instance, 255, (byte)0, ref response );

      response = new object[] { new object[] { (ushort)0, (ushort)0, (ushort)0, (ushort)0, String.Empty } };
      cmd.execute( IciClientNode.Instance, 255, (byte)0, ref response );

      response = new object[] { typeof( cmd.minfo ) };
      cmd.execute( IciClientNode.Instance, 255, (byte)0, ref response );

      response = typeof( cmd.minfo[] );
      cmd.execute( IciClientNode.Instance, 255, (byte)0, ref response );

      response = typeof( System.Int32 );
      cmd.execute( IciClientNode.Instance, 255, (byte)0, ref response );

      cmd.minfo minfo = new cmd.minfo();

      cmd.execute( IciClientNode.Instance, 255, typeof( cmd.minfo ) );
      cmd.execute( IciClientNode.Instance, 255, minfo );
      cmd.execute( IciClientNode.Instance, 255, null );
    }

    #region multicast

    public static void misc_mcast_subscribe( int code, System.Type mcast, cmd.mcast_delegate callback )
    {
      // The multicast type is turned into a template and then into a format, in the same way as
      // execute builds a response format.
      string mcast_fmt = make_rspfmt( response_normalize( mcast ) );
      if (mcast_fmt != null && callback != null)
      {
        IntPtr cookie = util.cookie_marshal.MakePtr( new mcast_receiver( mcast, callback ) );
        // The handle is never freed, so the shared buffer stays at a fixed address for every later
        // callback.
        GCHandle handle = GCHandle.Alloc( mcast_receiver.buffer.data, GCHandleType.Pinned );
        IntPtr mcast_buf = handle.AddrOfPinnedObject();
        native.ici_misc_mcast_subscribe( code, (sbyte[])(util.cstr)mcast_fmt, mcast_receiver.ici_misc_mcast_cb, mcast_buf, mcast_receiver.buffer.data.Length, cookie );
      }
      else
      {
        util.LogException( new IciException( "misc-mcast ; invalid subscribe" ), true );
      }
    }
    private class mcast_receiver
    {
      /// <summary>
      /// One static delegate serves all subscriptions; the static field keeps it reachable while
      /// native code can call it.
      /// </summary>
      public static native.ici_misc_mcast_cb ici_misc_mcast_cb = null;

      private readonly cmd.mcast_delegate callback;
      private readonly System.Type multicast;

      public mcast_receiver( System.Type mcast, cmd.mcast_delegate cb )
      {
        if (ici_misc_mcast_cb == null)
        {
          ici_misc_mcast_cb = new native.ici_misc_mcast_cb( mcast_callback );
          util.cookie_marshal.MakePtr( ici_misc_mcast_cb );
        }
        multicast = mcast;
        callback = cb;
      }
      /// <summary>
      /// The cookie identifies the receiver. A fresh template is built for each message, the first
      /// data_sz bytes of the shared buffer are decoded into it, and the server pointer is
      /// converted to a NodePath to find the sending node.
      /// </summary>
      private static void mcast_callback( IntPtr server, int data_sz, IntPtr cookie )
      {
        mcast_receiver obj = util.cookie_marshal.GetObject( cookie ) as mcast_receiver;
        object mcast = cmd.response_normalize( obj.multicast );
        buffer.data_len = data_sz;
        string response_err = cmd.make_response( buffer, ref mcast );
        if (response_err == null)
          obj.callback( IciClientNode.Instance.FindOrCreateNode( (NodePath)server ), mcast );
        else
          util.LogException( new IciException( response_err ), true );
      }

      /// <summary>
      /// All subscriptions share this single buffer, which native code writes before it invokes the
      /// callback.
      /// </summary>
      public static readonly rsp_buf buffer = new rsp_buf();
    }
    #endregion

    private class rsp_buf
    {
      public readonly Byte[] data;
      /// <summary>
      /// Set after each native call to the number of valid bytes in data.
      /// </summary>
      public int data_len;
      public rsp_buf( )
      {
        data = new byte[2000];
        data_len = 0;
      }
    }

    /// <summary>
    /// Its field order gives the response format "wwwws".
    /// </summary>
    private struct minfo
    {
      public UInt16 major;
      public UInt16 minor;
      public UInt16 revision;
      public UInt16 build;
      public String name;
    }
  }
}
