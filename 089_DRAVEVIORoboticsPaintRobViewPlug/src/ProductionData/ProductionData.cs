using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw5;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    /// <summary>
    /// The entries parsed from the production log files of one controller, with the distinct
    /// values the log view offers as column filters. OrderBy/OrderByDescending sort in place.
    /// </summary>
    public class ProductionData : List<ProductionDataEntry>
    {
        /// <summary>
        /// Adds the entries of source to target; a null entry (a piece without '[') is left out.
        /// </summary>
        public static void Merge(ProductionData target, ProductionData source)
        {
            target.AddRange(source.Where(x => x != null));
        }

        public List<string> DistinctPrograms
        {
            get { return Distinct(x => x.ProgramIndex); }
        }

        public List<string> DistinctProgramSegments
        {
            get { return Distinct(x => x.ProgramSegments); }
        }

        public List<string> DistinctBrushTables
        {
            get { return Distinct(x => x.BrushTableIndex); }
        }

        public List<string> DistinctMaterials
        {
            get { return Distinct(x => x.MaterialIndex); }
        }

        public List<string> DistinctMaterialUsage
        {
            get { return Distinct(x => x.MaterialUsage); }
        }

        public void OrderBy(Func<ProductionDataEntry, object> fieldSelector)
        {
            var sorted = Enumerable.OrderBy(this, fieldSelector).ToList();
            Clear();
            AddRange(sorted);
        }

        public void OrderByDescending(Func<ProductionDataEntry, object> fieldSelector)
        {
            var sorted = Enumerable.OrderByDescending(this, fieldSelector).ToList();
            Clear();
            AddRange(sorted);
        }

        private List<string> Distinct(Func<ProductionDataEntry, string> field)
        {
            return this.Where(x => x != null).Select(field).Distinct().OrderBy(x => x).ToList();
        }
    }
}
