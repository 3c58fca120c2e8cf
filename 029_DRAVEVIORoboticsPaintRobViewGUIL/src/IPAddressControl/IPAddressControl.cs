using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl
{
    /// <summary>
    /// An IPv4 address input: four fields of 0-255 between dots. Typing a '.' or a third digit
    /// moves to the next field; arrow keys at a field's edge and Backspace in an empty field move
    /// back and forth. Text is the dotted address ("" while every field is empty).
    /// </summary>
    public class IPAddressControl : UserControl
    {
        private const int FieldCount = 4;
        private readonly TextBox[] _fields = new TextBox[FieldCount];
        private readonly Label[] _dots = new Label[FieldCount - 1];
        private bool _readOnly;
        private bool _autoHeight = true;

        public IPAddressControl()
        {
            BackColor = SystemColors.Window;
            BorderStyle = BorderStyle.Fixed3D;
            Cursor = Cursors.IBeam;
            for (int i = 0; i < FieldCount; i++)
            {
                var field = new TextBox { BorderStyle = BorderStyle.None, MaxLength = 3, TextAlign = HorizontalAlignment.Center, Width = 28 };
                int index = i;
                field.KeyPress += (s, e) => Field_KeyPress(index, e);
                field.KeyDown += (s, e) => Field_KeyDown(index, e);
                field.TextChanged += (s, e) => Field_TextChanged(index);
                _fields[i] = field;
                Controls.Add(field);
                if (i < FieldCount - 1)
                {
                    _dots[i] = new Label { Text = ".", AutoSize = false, Width = 6, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.Transparent };
                    Controls.Add(_dots[i]);
                }
            }
            Size = new Size(FieldCount * 28 + (FieldCount - 1) * 6 + 4, 20);
            LayoutFields();
        }

        public bool AllowInternalTab { get; set; }

        public bool AutoHeight
        {
            get { return _autoHeight; }
            set
            {
                _autoHeight = value;
                if (value)
                    Height = _fields[0].PreferredHeight + 4;
            }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                foreach (TextBox box in _fields)
                    box.ReadOnly = value;
            }
        }

        public override string Text
        {
            get
            {
                bool empty = true;
                foreach (TextBox box in _fields)
                    empty &= box.Text.Length == 0;
                return empty ? "" : string.Join(".", Array.ConvertAll(_fields, f => f.Text.Length == 0 ? "0" : f.Text));
            }
            set
            {
                string[] parts = (value ?? "").Split('.');
                for (int i = 0; i < FieldCount; i++)
                    _fields[i].Text = i < parts.Length ? parts[i].Trim() : "";
            }
        }

        /// <summary>The address entered; 0.0.0.0 while it is empty or not a valid address.</summary>
        public IPAddress IPAddress
        {
            get
            {
                IPAddress address;
                return IPAddress.TryParse(Text, out address) ? address : IPAddress.Any;
            }
            set { Text = value == null ? "" : value.ToString(); }
        }

        public byte[] GetAddressBytes()
        {
            return IPAddress.GetAddressBytes();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutFields();
        }

        private void LayoutFields()
        {
            if (_fields[FieldCount - 1] == null)
                return;
            int fieldWidth = Math.Max(10, (ClientSize.Width - (FieldCount - 1) * 6) / FieldCount);
            int x = 0;
            for (int i = 0; i < FieldCount; i++)
            {
                _fields[i].SetBounds(x, 1, fieldWidth, ClientSize.Height - 2);
                x += fieldWidth;
                if (i < FieldCount - 1)
                {
                    _dots[i].SetBounds(x, 0, 6, ClientSize.Height);
                    x += 6;
                }
            }
        }

        private void Field_KeyPress(int index, KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                e.Handled = true;
                if (_fields[index].Text.Length > 0)
                    CedeFocus(new CedeFocusEventArgs { FieldIndex = index, Direction = Direction.Forward, Selection = Selection.All });
            }
            else if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void Field_KeyDown(int index, KeyEventArgs e)
        {
            TextBox field = _fields[index];
            if (e.KeyCode == Keys.Left && field.SelectionStart == 0)
                CedeFocus(new CedeFocusEventArgs { FieldIndex = index, Direction = Direction.Reverse, Action = Action.End });
            else if (e.KeyCode == Keys.Right && field.SelectionStart == field.Text.Length)
                CedeFocus(new CedeFocusEventArgs { FieldIndex = index, Direction = Direction.Forward, Action = Action.Home });
            else if (e.KeyCode == Keys.Back && field.Text.Length == 0)
                CedeFocus(new CedeFocusEventArgs { FieldIndex = index, Direction = Direction.Reverse, Action = Action.Trim });
            else if (e.KeyCode == Keys.Tab && AllowInternalTab)
            {
                CedeFocus(new CedeFocusEventArgs { FieldIndex = index, Direction = e.Shift ? Direction.Reverse : Direction.Forward, Selection = Selection.All });
                e.SuppressKeyPress = true;
            }
        }

        private void Field_TextChanged(int index)
        {
            TextBox field = _fields[index];
            int value;
            if (int.TryParse(field.Text, out value) && value > 255)
                field.Text = "255";
            if (field.Focused && field.Text.Length == field.MaxLength && field.SelectionStart == field.MaxLength)
                CedeFocus(new CedeFocusEventArgs { FieldIndex = index, Direction = Direction.Forward, Selection = Selection.All });
            OnTextChanged(EventArgs.Empty);
        }

        private void CedeFocus(CedeFocusEventArgs e)
        {
            int next = e.FieldIndex + (e.Direction == Direction.Forward ? 1 : -1);
            if (next < 0 || next >= FieldCount)
                return;
            TextBox field = _fields[next];
            field.Focus();
            if (e.Selection == Selection.All)
                field.SelectAll();
            else if (e.Action == Action.Home)
                field.Select(0, 0);
            else if (e.Action == Action.End)
                field.Select(field.Text.Length, 0);
            else if (e.Action == Action.Trim && field.Text.Length > 0)
                field.Text = field.Text.Substring(0, field.Text.Length - 1);
            if (e.Action == Action.Trim)
                field.Select(field.Text.Length, 0);
        }
    }
}
