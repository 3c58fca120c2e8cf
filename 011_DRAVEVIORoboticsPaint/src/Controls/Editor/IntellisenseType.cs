/*
 * Editor assistance modes: none, tooltip, parameter tooltip or intellisense combo.
 */
namespace DRAVEVIO.Robotics.Paint.Controls.Editor
{
    internal enum IntellisenseType
    {
        None,
        ToolTip,
        ParameterToolTip,
        IntellisenseCombo
    }
}
