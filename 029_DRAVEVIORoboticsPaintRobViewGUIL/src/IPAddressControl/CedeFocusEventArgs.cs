/*
 * Event data carrying a field index together with Action, Direction and Selection values. Each
 * value sits in a private field behind a plain get/set property with no validation, so any value,
 * including a negative index, is stored as given.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl
{
    class CedeFocusEventArgs : EventArgs
    {
        private int m_fieldIndex;

        public int FieldIndex
        {
            get { return m_fieldIndex; }
            set { m_fieldIndex = value; }
        }

        private Action m_action;

        public Action Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        private Direction m_direction;

        public Direction Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        private Selection m_selection;

        public Selection Selection
        {
            get { return m_selection; }
            set { m_selection = value; }
        }
    }
}
