using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Internal
{
  /// <summary>
  /// Definition of NativeMethods 
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class NativeMethods
  {
    /// <summary>
    /// Definitions of mechanism to interface COM interface
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class COM
    {
      /// <summary>
      /// Reset the contents of a VARIANT, and releases the resources of those contents.
      /// </summary>
      /// <param name="variant">This parameter describes the VARIANT to clear, of type VARIANT.</param>
      [DllImport("oleaut32.dll", PreserveSig = true)]
      public static extern void VariantClear(IntPtr variant);

      /// <summary>
      /// The contents are cleared before the memory is freed, because clearing reads the block. The
      /// variant must come from the COM task allocator and must not be used after this call.
      /// </summary>
      public static void ClearAndFreeVariant(IntPtr variant)
      {
        VariantClear(variant);
        Marshal.FreeCoTaskMem(variant);
      }
    }
  }
}
