/*
 * Contract for loading production records as untyped objects and writing a given list to a CSV or
 * Excel file path.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    internal interface IProductionDataExtractor
    {
        List<object> GetProductionData();

        void BuildCSV(String filePath, List<object> productionData);

        void BuildExcel(String filepath, List<Object> productionData);
    }
}
