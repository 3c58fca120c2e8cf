/*
 * View model for one signal configuration row, holding name, alias, order and colour, with change
 * notification through BindableBase.SetProperty. It is created empty for a new row, from a name,
 * or from an existing SignalVM whose values it copies, and UpdateSignalVm writes the edited values
 * back to a SignalVM. Changing the name of a row that is not new sets IsChanged, which switches
 * the row's background brush.
 */
using System;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace CcControl.ViewModel
{
    public class ConfigSignalVM : BindableBase
    {
        private string _name;
        private string _alias;
        private int _order;
        private Color _color;

        bool _isChanged;
        private SignalVM _signalVm;

        /// <summary>
        /// A new row starts with order -1 and black colour; the SignalVM constructor does not chain
        /// here, so IsNew stays false for it.
        /// </summary>
        public ConfigSignalVM()
        {
            _order = -1;
            _color = Colors.Black;
            this.IsNew = true;

        }

        public ConfigSignalVM(string name)
            : this()
        {
            _name = name;
            _alias = name;
            IsNew = false;
        }

        internal ConfigSignalVM(SignalVM signalVm)
        {
            _signalVm = signalVm;

            _order = signalVm.Order;
            _color = _signalVm.Color;
            _name = _signalVm.Name;
            _alias = _signalVm.AliasName;
        }


        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                // IsChangedBackGround is computed from this flag, so its change is raised by hand
                // here.
                SetProperty(ref _isChanged, value);

                OnPropertyChanged("IsChangedBackGround");
            }
        }

        /// <summary>
        /// Builds a new brush on each read: PeachPuff when changed, white otherwise.
        /// </summary>
        public Brush IsChangedBackGround
        {
            get
            {
                if (IsChanged)
                {
                    return new SolidColorBrush(Colors.PeachPuff);
                }
                return new SolidColorBrush(Colors.White);
            }
        }

        public Color Color
        {
            get { return _color; }
            set { SetProperty(ref _color, value); }
        }

        public string Alias
        {
            get { return _alias; }
            set { SetProperty(ref _alias, value); }
        }

        public int Order
        {
            get { return _order; }
            set { SetProperty(ref _order, value); }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (!IsNew)
                    IsChanged = true;

                // The alias follows the name while it is empty or still equal to the old name:
                // renaming do1 with alias do1 to do2 sets the alias to do2, while an alias of Gun
                // stays as it is.
                if ((String.IsNullOrWhiteSpace(_alias) || (_name != null && _name.Equals(this.Alias))))
                {
                    Alias = value;
                }

                // The old name must still be in place for the alias check above, so the field is
                // updated last.
                SetProperty(ref _name, value);
            }
        }

        public bool IsNew { get; set; }

        internal void UpdateSignalVm()
        {
            UpdateSignalVm(_signalVm);
        }

        /// <summary>
        /// Copies all four edited values to the given SignalVM; the overload without a parameter
        /// uses the SignalVM this row was built from.
        /// </summary>
        internal void UpdateSignalVm(SignalVM signalVm)
        {
            signalVm.AliasName = Alias;
            signalVm.Color = Color;
            signalVm.Name = Name;
            signalVm.Order = Order;
        }
    }
}
