namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.CBS
{
    using PluginAPI.Servers;
    using PluginAPI.Logger;
    using System;
    using System.Collections.Generic;
    using PluginAPI.Data;
    using PluginAPI.Process.Paint.Options.CBS;

    /// <summary>
    /// This class is responsibel for holding all the addresses.
    /// </summary>
    internal class BasePlate : IBasePlate, IDisposable
    {
        /// <summary>
        /// The tag name of the baseplate data on the robot.
        /// </summary>
        private const string BASEPLATE_TAGNAME = "Rapid.mctask1.cbsdata.BasePlate";

        /// <summary>
        /// Backing field for OnChanged event.
        /// </summary>
        private BasePlateChangedDelegate m_OnBasePlateChanged;

        /// <summary>
        /// Event for handling changes in the basplate information.
        /// </summary>
        public event BasePlateChangedDelegate OnChanged
        {
            add
            {
                BasePlateChangedDelegate oldHandler;
                BasePlateChangedDelegate currentHandler = m_OnBasePlateChanged;
                do
                {
                    oldHandler = currentHandler;
                    BasePlateChangedDelegate newHandler = (BasePlateChangedDelegate)System.Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<BasePlateChangedDelegate>(ref m_OnBasePlateChanged, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
            remove
            {
                BasePlateChangedDelegate oldHandler;
                BasePlateChangedDelegate currentHandler = m_OnBasePlateChanged;
                do
                {
                    oldHandler = currentHandler;
                    BasePlateChangedDelegate newHandler = (BasePlateChangedDelegate)System.Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<BasePlateChangedDelegate>(ref m_OnBasePlateChanged, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
        }

        /// <summary>
        /// The object to which this parameter belongs.
        /// </summary>
        private ICBS m_CBS;

        /// <summary>
        /// The baseplate signal object.
        /// </summary>
        private IDataServerTag m_BasePlateTag;

        /// <summary>
        /// The list of all Addresses in the baseplate.
        /// </summary>
        private List<Address> m_Addresses = null;

        internal BasePlate(ICBS cbs)
        {
            m_CBS = cbs;
            SetupSignals();
        }

        /// <summary>
        /// Sets up the signal handler for the baseplate signal.
        /// </summary>
        private void SetupSignals()
        {
            m_BasePlateTag = m_CBS.CBS_DataServerGroup.AddTag(BASEPLATE_TAGNAME);
            m_BasePlateTag.OnDataChanged += new DataChangeCallback(m_BasePlateTag_OnDataUpdate);
        }
        

        /// <summary>
        /// Updates the baseplate information using the data node provided.
        /// </summary>
        /// <param name="tag">The tag containing the baseplate information.</param>
        private void UpdateBasePlate(IDataServerTag tag)
        {
            // Expects one child node per address, in robot address order; any other value leaves
            // the plate unchanged.
            List<IDataNode> childNodes = tag.Value as List<IDataNode>;
            if (childNodes != null)
            {
                bool firstTime = false;
                // The first update builds the list; later updates modify the existing objects in
                // place, so references held by callers stay valid.
                if (m_Addresses == null)
                {
                    firstTime = true;
                    m_Addresses = new List<Address>();
                }
                lock (m_Addresses)
                {
                    foreach (IDataNode node in childNodes)
                    {
                        // IndexOf returns the first equal node, so two equal nodes would both map
                        // to the first position.
                        int addressIndex = childNodes.IndexOf(node);

                        if (firstTime)
                        {
                            // A node that fails to parse adds a null entry, which keeps later
                            // positions aligned with their address numbers.
                            m_Addresses.Add(CreateOrUpdateAddressFromDataNode(null, node, addressIndex));
                        }
                        else
                        {
                            // Assumes the node count never grows after the first update; more
                            // nodes than stored addresses would throw.
                            m_Addresses[addressIndex] = CreateOrUpdateAddressFromDataNode(m_Addresses[addressIndex], node, addressIndex) ?? m_Addresses[addressIndex];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Child order in the node is type, cartridge number, access, angle, distance. A null
        /// address creates a new one; otherwise it is updated in place and its change event fires
        /// only if a value differs. Any parse failure is logged and null is returned.
        /// </summary>
        private Address CreateOrUpdateAddressFromDataNode(Address address, IDataNode datanode, int addressIndex)
        {
            try
            {
                AddressType type = ConvertToAddressType(datanode.Children[0].ToString());
                // The robot numbers cartridges from 1 while the list is 0-based: cartridge 3 is
                // list entry 2. Number 0 gives -1 and so no cartridge.
                int cartridgeindex = int.Parse(datanode.Children[1].ToString()) - 1;
                Cartridge cartridge = (m_CBS.Cartridges != null && cartridgeindex >= 0) ? m_CBS.Cartridges[cartridgeindex] as Cartridge : null;
                AddressAccess access = ConvertToAddressAccess(datanode.Children[2].ToString());
                Internal.LogDebugMessage("BasePlate-CreateOrUpdateAddressFromDataNode", "Angle value from data node: " + datanode.Children[3].ToString());
                // The controller writes the angle with a point; it is swapped for the export
                // culture's separator before parsing. The distance below is parsed with the invariant culture.
                double angle = double.Parse(datanode.Children[3].ToString().Replace('.', PluginAPI.RobView.API.ExportCultureInfo.NumberFormat.NumberDecimalSeparator.ToString()[0]));
                Internal.LogDebugMessage("BasePlate-CreateOrUpdateAddressFromDataNode", "Converted angle value: " + angle + " (Separator: '" + PluginAPI.RobView.API.ExportCultureInfo.NumberFormat.NumberDecimalSeparator + "')");
                double distance = double.Parse(datanode.Children[4].ToString(), System.Globalization.CultureInfo.InvariantCulture);

                if (address == null)
                {
                    // Create new address
                    return new Address(type, cartridge, access, angle, distance, addressIndex);
                }
                else
                {
                    // Update existing address and fire events if something has changed
                    if (address.Type != type || address.Cartridge != cartridge || address.Access != access ||
                        address.Angle != angle || address.Distance != distance)
                    {
                        address.Type = type;
                        address.Cartridge = cartridge;
                        address.Access = access;
                        address.Angle = angle;
                        address.Distance = distance;
                        address.FireAddressContentChanged();
                    }
                    return address;
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Robot codes 0, 1 and 2 map to Regular, Flush and FeedOut; any other number falls back to
        /// Regular.
        /// </summary>
        private AddressType ConvertToAddressType(string value)
        {
            int intValue = Int32.Parse(value);
            switch (intValue)
            {
                case 0:
                    return AddressType.Hole;
                case 1:
                    return AddressType.QuickClean;
                case 2:
                    return AddressType.FeedOut;
                default:
                    return AddressType.Hole;
            }
        }

        /// <summary>
        /// Codes 0 to 3 map to FrontUpper, FrontLower, BackUpper and BackLower; any other number
        /// falls back to FrontUpper.
        /// </summary>
        private AddressAccess ConvertToAddressAccess(string value)
        {
            int intValue = Int32.Parse(value);
            switch (intValue)
            {
                case 0:
                    return AddressAccess.FrontUpper;
                case 1:
                    return AddressAccess.FrontLower;
                case 2:
                    return AddressAccess.BackUpper;
                case 3:
                    return AddressAccess.BackLower;
                default:
                    return AddressAccess.FrontUpper;
            }
        }

        private void m_BasePlateTag_OnDataUpdate(IDataServerTag tag)
        {
            UpdateBasePlate(tag);
            if (m_OnBasePlateChanged != null)
            {
                // Subscribers receive the owning CBS, not this plate.
                m_OnBasePlateChanged(m_CBS);
            }
        }

        #region IBasePlate Members

        /// <summary>
        /// The rows in the baseplate
        /// </summary>
        public int Rows
        {
            get
            {
                return 1; //currently
            }
        }

        /// <summary>
        /// The columns in the baseplate
        /// </summary>
        public int Columns
        {
            get
            {
                // Reads the tag directly if no data update has arrived yet; 0 columns when it
                // still holds no address list.
                if (m_Addresses == null)
                    UpdateBasePlate(m_BasePlateTag);
                if (m_Addresses == null)
                    return 0;
                return m_Addresses.Count;
            }
        }

        /// <summary>
        /// Gets an Address object in the given position
        /// 
        /// </summary>
        /// <param name="row">Row 0 is the only row at present.</param>
        /// <param name="column">Column corresponds to robot address numbering but 0 is the first Address. Address number is cartridge + 100</param>
        /// <returns>Address object corresponding to given indexes.</returns>
        public IAddress GetAddress(int row, int column)
        {
            // The row is ignored. Throws if no update has built the list yet or the column is out
            // of range, and may return null for a node that failed to parse.
            return m_Addresses[column];
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Detaches only the handler; the tag stays in the data server group.
            m_BasePlateTag.OnDataChanged -= m_BasePlateTag_OnDataUpdate;
        }

        #endregion
    }
}
