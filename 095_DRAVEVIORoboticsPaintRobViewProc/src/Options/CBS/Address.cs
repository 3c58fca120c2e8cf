namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.CBS
{
    using PluginAPI.Process.Paint.Options.CBS;

    /// <summary>
    /// One position on the base plate linking a cartridge, an access side and the angle and
    /// distance needed to open the channel to it.
    /// </summary>
    internal class Address : IAddress
    {
        /// <summary>
        /// Event for handling changes in the address taginformation.
        /// </summary>
        public event AddressContentChangedDelegate OnAddressContentChanged;

        /// <summary>
        /// Type of address
        /// </summary>
        private AddressType m_Type;

        /// <summary>
        /// Cartridge
        /// </summary>
        private Cartridge m_Cartridge;

        /// <summary>
        /// Address access type
        /// </summary>
        private AddressAccess m_Access;

        /// <summary>
        /// Rotation angle
        /// </summary>
        private double m_Angle;

        /// <summary>
        /// Rotation cpg distance
        /// </summary>
        private double m_Distance;
        
        /// <summary>
        /// A cartridge index for distinguishing this Address from other address
        /// that points to the same cartridge.
        /// </summary>
        private int m_AddressIndex;

        // Constructor
        internal Address(AddressType type, Cartridge cartridge, AddressAccess access, double angle, double distance, int addressIndex)
        {
            m_Type = type;
            m_Cartridge = cartridge;
            m_Access = access;
            m_Angle = angle;
            m_Distance = distance;
            // Stores the robot address number, not the list position: position 0 becomes 101,
            // position 5 becomes 106.
            m_AddressIndex = 100 + addressIndex + 1;
            // No handler can be attached while the constructor runs, so this call never reaches a
            // subscriber.
            FireAddressContentChanged();
        }

        internal void FireAddressContentChanged()
        {
            if (OnAddressContentChanged != null)
            {
                OnAddressContentChanged(this);
            }
        }

        #region IAddress Members

        /// <summary>
        /// Address type, Regular, FeedOut or Flush.
        /// </summary>
        public AddressType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Cartridge in the address.
        /// </summary>
        public ICartridge Cartridge
        {
            get { return m_Cartridge; }
            // A value that is not the internal Cartridge type is stored as null.
            set { m_Cartridge = value as Cartridge; }
        }

        /// <summary>
        /// Address access, FrontUpper, BackUpper, FrontLower or BackLower.
        /// </summary>
        public AddressAccess Access
        {
            get { return m_Access; }
            set { m_Access = value; }
        }

        /// <summary>
        /// Angle used for opening the channel to point this address.
        /// </summary>
        public double Angle
        {
            get { return m_Angle; }
            set { m_Angle = value; }
        }

        /// <summary>
        /// Distance used for opening the channel to point this address.
        /// </summary>
        public double Distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }

        /// <summary>
        /// A cartridge index for distinguishing this Address from other address
        /// that points to the same cartridge.
        /// </summary>
        public int AddressIndex
        {
            get { return m_AddressIndex; }
        }

        #endregion
    }
}
