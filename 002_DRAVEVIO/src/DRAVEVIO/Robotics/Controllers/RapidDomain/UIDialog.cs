/*
 * Holds the values that a RAPID UI instruction passes to a dialog. UIListItem pairs an image
 * string with a text string and cannot be changed after it is built. UIPararameters is a mutable
 * set of fields that UIInstructionEventArgs.ParseUIParameters fills by parameter name.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// New UI list item
    /// </summary>
    public class UIListItem
    {
        private string _image;
        private string _text;
        internal UIListItem(string img, string txt)
        {
            _image = img;
            _text = txt;
        }

        /// <summary>
        /// Represents list item image
        /// </summary>
        public string Image
        {
            get { return _image; }
        }
        /// <summary>
        /// Represents list item text
        /// </summary>
        public string Text
        {
            get { return _text; }
        }
    }

    /// <summary>
    /// UI Parameters
    /// </summary>
    internal class UIPararameters
    {
        internal string _header;
        internal string _message;
        internal List<string> _msgArry;
        internal bool _wrap;
        internal string _initString;
        internal UIIcon _icons;
        internal List<UIListItem> _lstItem;
        internal int _defaultIndex;
        internal UIButton _buttons;
        internal List<string> _btnArray;
        /// <summary>
        /// Nullable, so "no default button given" is kept apart from every UIButtonResult value.
        /// </summary>
        internal UIButtonResult? _defaultButton;
        internal string _image;
        internal string _resultAsString;
        internal string _msgLine1;
        internal string _msgLine2;
        internal string _msgLine3;
        internal string _msgLine4;
        internal string _msgLine5;
        internal double _initValue;
        internal double _minValue;
        internal double _maxValue;
        internal bool _asInteger;
        internal double _increment;
        /// <summary>
        /// Every string starts empty, every list empty and every number zero, so a parameter the
        /// instruction leaves out reads as empty rather than null. ParseUIParameters overwrites
        /// _buttons with OK before it reads anything.
        /// </summary>
        internal UIPararameters()
        {
            _header = "";
            _message = "";
            _msgArry = new List<string>();
            _wrap = false;
            _icons = UIIcon.Undefined;
            _initString = "";
            _lstItem = new List<UIListItem>();
            _buttons = UIButton.None;
            _defaultButton = null;
            _btnArray = new List<string>();
            _image = "";
            _resultAsString = "";
            _msgLine1 = "";
            _msgLine2 = "";
            _msgLine3 = "";
            _msgLine4 = "";
            _msgLine5 = "";
            _asInteger = false;
            _initValue = 0;
            _maxValue = 0;
            _minValue = 0;
            _increment = 0;
            _defaultIndex = 0;
        }
    }
}
