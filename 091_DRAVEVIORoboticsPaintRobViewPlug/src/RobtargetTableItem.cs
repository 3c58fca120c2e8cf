/*
 * Wraps one robtarget as a grid row. The constructor snapshots the robtarget's name, position,
 * Euler ZYX rotation and two external axes as display strings, while IsSelected reads its Selected
 * flag live. The string setters only store text and raise PropertyChanged. The robtarget itself is
 * changed by the view model's edit commands. The view model calls RefreshSelected on every row
 * after a selection change so bindings re-read the flag.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    class RobtargetTableItem : INotifyPropertyChanged
    {
        public RobtargetTableItem(DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget) {
            _robtarget = robtarget;
            // Each underscore is doubled, e.g. P_10 becomes P__10. WPF access-key text shows a
            // doubled underscore as a single one.
            _name = robtarget.Name.Replace("_", "__");
            // F3 keeps three decimals and uses the current culture, e.g. 1234.5 shows as 1234.500.
            // The rotations below keep two decimals.
            _tx = string.Format("{0:F3}", robtarget.Position.X);
            _ty = string.Format("{0:F3}", robtarget.Position.Y);
            _tz = string.Format("{0:F3}", robtarget.Position.Z);
            _rx = string.Format("{0:F2}", robtarget.RotationEulerZYX.X);
            _ry = string.Format("{0:F2}", robtarget.RotationEulerZYX.Y);
            _rz = string.Format("{0:F2}", robtarget.RotationEulerZYX.Z);
            // Values at or above 8.999999e+09 are shown as N/A. MakeCommand in the view model
            // turns N/A back into 9E+9, which again lies above this bound.
            _ext1 = robtarget.ExternalAxes.eax_a < 8.999999e+09 ? string.Format("{0:F3}", robtarget.ExternalAxes.eax_a) : "N/A";
            _ext6 = robtarget.ExternalAxes.eax_f < 8.999999e+09 ? string.Format("{0:F3}", robtarget.ExternalAxes.eax_f) : "N/A";
        }

        public bool IsSelected {
            get { return _robtarget.Selected; }
            // Nothing is stored here. A binding write whose value differs from the robtarget's
            // flag only raises a notice, so the binding re-reads Selected from the robtarget.
            set {
                if (value != _robtarget.Selected) {
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public void RefreshSelected() {
            // Notifies without comparing, because the flag was changed on the robtarget itself and
            // not through the setter.
            NotifyPropertyChanged("IsSelected");
        }

        public DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget Robtarget {
            get { return _robtarget; }
        }

        public string Name {
            get { return _name; }
            set {
                this._name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string Tx {
            get { return _tx; }
            set {
                _tx = value;
                NotifyPropertyChanged("Tx");
            }
        }

        public string Ty {
            get { return _ty; }
            set {
                _ty = value;
                NotifyPropertyChanged("Ty");
            }
        }

        public string Tz {
            get { return _tz; }
            set {
                _tz = value;
                NotifyPropertyChanged("Tz");
            }
        }

        public string Rx {
            get { return _rx; }
            set {
                _rx = value;
                NotifyPropertyChanged("Rx");
            }
        }

        public string Ry {
            get { return _ry; }
            set {
                _ry = value;
                NotifyPropertyChanged("Ry");
            }
        }

        public string Rz {
            get { return _rz; }
            set {
                _rz = value;
                NotifyPropertyChanged("Rz");
            }
        }

        public string Ext1 {
            get { return _ext1; }
            set {
                _ext1 = value;
                NotifyPropertyChanged("Ext1");
            }
        }

        public string Ext6 {
            get { return _ext6; }
            set {
                _ext6 = value;
                NotifyPropertyChanged("Ext6");
            }
        }

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName) {
            // The null check covers the case of no subscribers.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Private

        /// <summary>
        /// The wrapped robtarget. The view model passes this reference to selection and edit
        /// commands.
        /// </summary>
        DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget _robtarget;

        string _name;
        string _tx;
        string _ty;
        string _tz;
        string _rx;
        string _ry;
        string _rz;
        string _ext1;
        string _ext6;

        #endregion
    }
}
