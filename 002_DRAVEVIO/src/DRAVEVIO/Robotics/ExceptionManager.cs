using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DRAVEVIO.Robotics.Controllers;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Controllers.Properties;

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// Class to convert from COM hresult to .NET exceptions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ExceptionManager
    {

        #region Registered exceptions
        /// <summary>
        /// Entries are tested in order and the first match wins. Ranges are inclusive. Single codes
        /// placed after an overlapping range are only reached if no earlier entry matches, so
        /// 0xC0040402 is already caught by the 0xC0040401..0xC0040701 range. Codes with no matching
        /// entry produce a plain Exception.
        /// </summary>
        static readonly ExceptionRegistrationEntry[] RegisteredExceptions =
        {
            new ExceptionRegistrationEntry(0x80000004, typeof(DRAVEVIO.Robotics.Controllers.ServiceNotSupportedException)),
            new ExceptionRegistrationEntry(0x80040154, typeof(System.ComponentModel.Win32Exception)),
            new ExceptionRegistrationEntry(0x80070057, typeof(System.ArgumentException)),
            new ExceptionRegistrationEntry(0xC0048425, typeof(SysFailRejectException)),
            new ExceptionRegistrationEntry(0xC0040401, 0xC0040701, typeof(GenericControllerException)), 
            new ExceptionRegistrationEntry(0xC0040702, typeof(DRAVEVIO.Robotics.Controllers.SystemDirectoryCorruptException)), 
            new ExceptionRegistrationEntry(0xC0040703, 0xC0048402, typeof(GenericControllerException)),
            new ExceptionRegistrationEntry(0xC0048403, typeof(DRAVEVIO.Robotics.Controllers.ServiceNotSupportedException)),                            
            new ExceptionRegistrationEntry(0xC004841C, typeof(ModeRejectException)),
            new ExceptionRegistrationEntry(0xC004841D, typeof(MasterRejectException)),
            new ExceptionRegistrationEntry(0xC004841A, typeof(DRAVEVIO.Robotics.Controllers.ResourceHeldException)),
            new ExceptionRegistrationEntry(0xC0048417, typeof(DRAVEVIO.Robotics.Controllers.ControllerBufferOverflowException)),
            new ExceptionRegistrationEntry(0xC0048423, typeof(DRAVEVIO.Robotics.Controllers.AuthenticationException)),
            new ExceptionRegistrationEntry(0xC0048415, typeof(UasRejectException)),
            new ExceptionRegistrationEntry(0xC0040404, 0xC004FFFF, typeof(GenericControllerException)),
            new ExceptionRegistrationEntry(0xFAFA0001, typeof(GenericControllerException)),
            new ExceptionRegistrationEntry(0xC0040402, typeof(GenericControllerException)),
        };    
        #endregion Registered exceptions

        private ExceptionManager()
        {
        }

        /// <summary>
        /// Creates an exception.
        /// </summary>
        /// <param name="hresult">Encoded error code.</param>
        public static Exception Create(int hresult)
        {
            // The cast keeps the bit pattern, so negative int failure codes become values with the
            // high bit set.
            return Create((uint) hresult);
        }

        /// <summary>
        /// Creates an exception.
        /// </summary>
        /// <param name="hresult">Encoded error code.</param>
        /// <param name="exception">Inner exception, may be null.</param>
        public static Exception Create(int hresult, Exception exception)
        {
            return Create((uint) hresult, exception);
        }

        /// <summary>
        /// Creates an exception.
        /// </summary>
        /// <param name="hresult">error code.</param>
        [CLSCompliant(false)]
        public static Exception Create(uint hresult)
        {
            return Create(hresult, null);
        }

        /// <summary>
        /// Create an exception.
        /// </summary>
        /// <param name="exception">hresult of inner exception will be used.</param>
        public static Exception Create(Exception exception)
        {
            // Throws NullReferenceException if exception is null.
            return Create(exception.HResult, exception);
        }

        /// <summary>
        /// Creates an exception.
        /// </summary>
        /// <param name="hresult">error code.</param>
        /// <param name="exception">Inner exception, may be null.</param>
        
        [CLSCompliant(false)]
        public static Exception Create(uint hresult, Exception exception)
        {
            // For an AggregateException, the first inner exception of the flattened aggregate is
            // used, along with its own HResult. The hresult argument is then ignored.
            AggregateException agregated = exception as AggregateException;
            if (agregated != null)
            {
                exception = agregated.Flatten().InnerException;
                hresult = (uint) exception.HResult;
            }

            Exception rc;
            // Only codes with the high bit set count as failures. Success codes indicate misuse by
            // the caller and map to ArgumentException.
            if (Failed(hresult))
            {
                rc = CreateException(FindRegistrationEntry(hresult), hresult, exception);
            }
            else
            {
                // Generally problem in the PC SDK
                rc = new ArgumentException(Resources.NotACOMErrorCode, "hresult", exception);
            }
            return rc;
        }

        /// <summary>
        /// Returns an exception from the last win32 call.
        /// </summary>
        public static Exception CreateLastW32()
        {
            return new Win32Exception(Marshal.GetLastWin32Error());
        }

        /// <summary>
        /// Returns true if the passed HRESULT represents a failure; otherwise returns false.
        /// </summary>
        public static bool Failed(int hresult)
        {
            return hresult < 0;
        }

        /// <summary>
        /// Returns true if the passed HRESULT represents a failure; otherwise returns false.
        /// </summary>
        [CLSCompliant(false)]
        public static bool Failed(uint hresult)
        {
            return ((int) hresult) < 0;
        }

        /// <summary>
        /// Returns true if the passed HRESULT represents a success; otherwise returns false.
        /// </summary>
        public static bool Succeeded(int hresult)
        {
            return hresult >= 0;
        }

        /// <summary>
        /// Returns true if the passed HRESULT represents a success; otherwise returns false.
        /// </summary>
        [CLSCompliant(false)]
        public static bool Succeeded(uint hresult)
        {
            return ((int) hresult) >= 0;
        }


        #region Implementation
        private static ExceptionRegistrationEntry FindRegistrationEntry(uint hres)
        {
            for (int i = 0; i < RegisteredExceptions.Length; ++i)
            {
                if (RegisteredExceptions[i].CompareTo(hres))
                {
                    return RegisteredExceptions[i];
                }
            }

            // If no entry matches, the result falls back to a plain System.Exception carrying no
            // hresult.
            return new ExceptionRegistrationEntry(hres, typeof(Exception));
        }

        private static Exception CreateException(ExceptionRegistrationEntry entry, uint hres, Exception exception)
        {
            Exception rc = CreateSpecial(entry, hres, exception);
            if (rc == null)
            {
                object o;
                if (exception == null)
                {
                    o = Activator.CreateInstance(entry.ExceptionType);
                }
                else
                {
                    // Invokes the (string message, Exception inner) constructor with a null
                    // message. Every registered type needs a constructor that accepts these two
                    // arguments, or Activator throws.
                    object[] parameters = { null, exception };

                    o = Activator.CreateInstance(entry.ExceptionType, parameters);
                }
                GeneralException generalException = o as GeneralException;
                if (generalException != null)
                {
                    // Only GeneralException subclasses get the hresult, and that call turns on
                    // their message lookup from resources.
                    generalException.SetHresult((int) hres);
                }
                rc = (Exception) o;
            }
            return rc;
        }

        private static Exception CreateSpecial(ExceptionRegistrationEntry entry, uint hres, Exception exception)
        {
            // Win32Exception is built directly so that the hresult becomes its error code, which
            // Activator cannot pass.
            if (typeof(Win32Exception) == entry.ExceptionType)
            {
                if (exception == null)
                {
                    return new Win32Exception((int) hres);
                }
                return new Win32Exception((int) hres, exception.Message);
            }
            return null;
        }
        #endregion
    }
}
