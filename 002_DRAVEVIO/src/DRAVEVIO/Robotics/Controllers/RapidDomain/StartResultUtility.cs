using System;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// Utility class to convert a start result to its enumeration counterpart.
	/// </summary>
	internal abstract class StartResultUtility
	{
		/// <summary>
		/// Converts a (unsigned) HRESULT to a start result.
		/// </summary>
		/// <param name="hr">The HRESULT to convert.</param>
		/// <exception cref="InvalidOperationException">If the converted HRESULT
		/// is an unrecognized error.</exception>
		public static StartResult Convert( uint hr )
		{			
			// Convert the return code
			StartResult result = StartResult.Error;
			
			// Success codes map to Ok; only the four listed failure codes become non-error results
			// and every other failure throws.
			if ( !ExceptionManager.Succeeded( hr ) )
			{
				// Convert the retrieved error code to a start result.
				switch ( hr )
				{
					// Each of these failures is reported as a start result instead of an
					// exception, so callers can react to regain or path state without catching
					// anything.
					case 3221524489:	// RC_PTRF_NOT_IN_MEM
					{
						// Regain request has been stored.
						result = StartResult.RegainRequest;
						break;
					}
					case 3221524500:	// RC_BLCOK_SIM_NOREGAIN
					{
						result = StartResult.RegainRequestNoClear;
						break;
					}
					case 3221524501:	// W_BLOCK_MCT
					{
						result = StartResult.PathRemain;
						break;
					}
					case 3221524495:	// RC_TRG_NO_APOS
					{
						result = StartResult.IllegalEntryPoint;
						break;
					}
					// Unlisted failure codes never reach the Error value initialised above; they
					// always become exceptions.
					default:
					{
						throw( ExceptionManager.Create( hr ) );
					}
				}
			}
			else
			{
				result = StartResult.Ok;
			}
			
			return result;
		}
	}
}
