/*
 * Contract for a production data view that reacts to a translation request.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    internal interface IProductionDataView
    {
        void OnTranslation();
    }
}
