/*
 * Describes one column of an Rw6 production log line: its position, the Remove text that marks it
 * and is stripped from it, and its ProductionLogColumnType; GetType turns a "%" format code into
 * that type.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw6
{
    internal class ProductionLogColumn
    {
        /// <summary>
        /// Neither parser method here reads Index; columns are looked up through the config by
        /// position.
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// The Rw6 parser searches a line for the next column's Remove text to find where this
        /// column ends, then deletes that text from the column's data.
        /// </summary>
        public string Remove
        {
            get;
            set;
        }

        public ProductionLogColumnType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "%D" is Date but "%d" is InModuleDuration; any
        /// other string, including null or plain text, maps to Literal.
        /// </summary>
        public static ProductionLogColumnType GetType(string specifier)
        {
            switch (specifier)
            {
                case "%P":
                    return ProductionLogColumnType.ProgramIndex;
                case "%M":
                    return ProductionLogColumnType.MaterialIndex;
                case "%1":
                    return ProductionLogColumnType.ProgramOption1;
                case "%2":
                    return ProductionLogColumnType.ProgramOption2;
                case "%3":
                    return ProductionLogColumnType.ProgramOption3;
                case "%N":
                    return ProductionLogColumnType.ModuleName;
                case "%B":
                    return ProductionLogColumnType.BrushTable;
                case "%C":
                    return ProductionLogColumnType.MaterialConsumption;
                case "%a":
                    return ProductionLogColumnType.McDuration;
                case "%b":
                    return ProductionLogColumnType.PreMainDuration;
                case "%c":
                    return ProductionLogColumnType.LoadDuration;
                case "%d":
                    return ProductionLogColumnType.InModuleDuration;
                case "%e":
                    return ProductionLogColumnType.PostMainDuration;
                case "%T":
                    return ProductionLogColumnType.CycleTime;
                case "%D":
                    return ProductionLogColumnType.Date;
                case "%U":
                    return ProductionLogColumnType.UserMessage;
                default:
                    return ProductionLogColumnType.Literal;
            }
        }
    }
}
