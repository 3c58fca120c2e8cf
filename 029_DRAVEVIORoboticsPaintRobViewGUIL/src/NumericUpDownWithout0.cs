using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// NumericUpDown that never holds 0: the arrows step over it and a typed 0 is replaced by the
    /// nearest allowed value (1, or -1 when the range does not reach 1).
    /// </summary>
    public class NumericUpDownWithout0 : NumericUpDown
    {
        public override void UpButton()
        {
            base.UpButton();
            if (Value == 0)
            {
                base.UpButton();
            }
            SkipZero();
        }

        public override void DownButton()
        {
            base.DownButton();
            if (Value == 0)
            {
                base.DownButton();
            }
            SkipZero();
        }

        protected override void ValidateEditText()
        {
            base.ValidateEditText();
            SkipZero();
        }

        private void SkipZero()
        {
            if (Value == 0)
            {
                Value = Maximum >= 1 ? 1 : (Minimum <= -1 ? -1 : Value);
            }
        }
    }
}
