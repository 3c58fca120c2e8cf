/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    public class SignalProductionData
    {
        public SignalProductionData()
        {

        }

    }
}
