/*
 * A property bag holding a signal's colour, alias and order.
 */
using System.Windows.Media;

namespace CcControl.ViewModel
{
    internal class SignalVmBackupObject
    {
        public Color Color { get; set; }
        public string Alias { get; set; }
        public int Order { get; set; }

        public SignalVmBackupObject()
        { }
    }
}
