namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Turns raw event data into typed data using the given controller and adapter.
    /// </summary>
    internal interface IUnpack<TAdapter>
    {
        // WARNING: Do not rename the function or parameters.
        void Unpack(RawEventData data, Controller ctrl, TAdapter adapter);
    }
}
