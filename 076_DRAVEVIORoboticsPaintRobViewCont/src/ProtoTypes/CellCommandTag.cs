/*
 * Extends CellTag to remember which PaintCommandIds was written last. Any plain integer write
 * resets the command to Unknown, and SetPaintEnum writes the number and then records the command.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    class CellCommandTag : CellTag
    {
        private PaintCommandIds _paintEnum = PaintCommandIds.Unknown;

        public CellCommandTag(string name, CellGroup cellGroup) : base(name, cellGroup)
        {

        }

        public override int InternalValue
        {
            get
            {
                return base.InternalValue;
            }

            set
            {
                PaintEnum = PaintCommandIds.Unknown;
                base.InternalValue = value;
            }
        }

        public PaintCommandIds PaintEnum
        {
            get
            {
                return _paintEnum;
            }

            set
            {
                _paintEnum = value;
            }
        }

        internal override void SetValue(int value)
        {
            PaintEnum = PaintCommandIds.Unknown;
            base.SetValue(value);
        }

        internal void SetPaintEnum(PaintCommandIds paintEnum)
        {
            // The base setter is used so the override does not reset PaintEnum. PaintEnum is
            // recorded after the write.
            base.InternalValue = (int)paintEnum;
            PaintEnum = paintEnum;
        }
    }
}
