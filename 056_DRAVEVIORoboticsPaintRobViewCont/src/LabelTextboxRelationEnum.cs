namespace DRAVEVIO.Robotics.Paint.RobView.Controls.SignalSetter
{
  /// <summary>
  /// Specification if the** 
  /// - SignalSetterButton, shows "SignalName = CurrentValue" as onLabel/onButtonText/offButtonText= 0 "LabelThenTextBox", or
  /// - SignalSetterButton, shows "CurrentValue = SignalName" as offButtonText/onButtonText/onLabel = 1 "TextBoxThenLabel".
  /// </summary>
  public enum LabelTextboxRelationEnum : int
  {
    /// <summary>
    /// SignalSetterButton, shows "SignalName = CurrentValue" as onLabel/onButtonText/offButtonText.
    /// </summary>
    LabelThenTextBox = 0,

    /// <summary>
    /// SignalSetterButton, shows "CurrentValue = SignalName" as offButtonText/onButtonText/onLabel.
    /// </summary>
    TextBoxThenLabel = 1,
  }
}
