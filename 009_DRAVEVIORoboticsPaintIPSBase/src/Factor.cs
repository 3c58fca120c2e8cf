/*
 * A named float factor belonging to a Filter, with unit code 202. Setting it sends the change
 * through the owner's SetFactor and stores the value only when that succeeds.
 */
namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    public class Factor : SignalBase
    {
        private readonly Filter mOwner;
        private float m_Value;
        internal Factor(Filter owner, string name, float value)
            : base(name, 202)
        {
            m_Value = value;
            mOwner = owner;
        }
        public Filter Owner
        {
            get
            {
                return mOwner;
            }
        }
        public override object Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // The cast unboxes, so assigning a boxed double or int throws
                // InvalidCastException.
                if (mOwner.SetFactor(this, (float)(value)))
                {
                    m_Value = (float)(value);
                }
            }
        }
    }
}
