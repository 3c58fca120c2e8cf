namespace Adapters
{
  using System;
  using DRAVEVIO.Robotics;
  using DRAVEVIO.Robotics.RWS;

  /// <summary>
  ///   Base class for adapter only classes. Should be derived.
  /// </summary>
  [System.CLSCompliant(false)]
  public abstract class AdapterConfig : Adapter
  {
    #region Initialization

    /// <summary>
    ///   constructor
    /// </summary>
    private AdapterConfig()
      : base(null)
    {
    }

    /// <summary>
    /// default Init.
    /// </summary>
    public static void Init()
    {
      // The defaults are a 700 ms timeout and a slow factor of 2.0. Calling Init again resets any
      // changed values to these.
      AdapterConfig._dwTimeout = 700;       //ms
      AdapterConfig._fSlow     = 2.0f;
    }

    #endregion
  }
}
