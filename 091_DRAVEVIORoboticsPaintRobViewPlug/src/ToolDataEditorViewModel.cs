/*
 * Holds a tool's data as strings for the editor dialog and turns them back into one bracketed
 * text. The constructor formats ToolData values with RapidProgram.NumberFormatInfo and rounds
 * translation and orientation to 3 decimals. Only the translation properties raise change
 * notifications, and ModifySprayDistance relies on that when it writes new values. ToString
 * converts the Euler orientation back into a quaternion and inserts the other strings unchanged.
 */
using System;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class ToolDataEditorViewModel : BindableBase
	{
		public ToolDataEditorViewModel(String header, ToolData toolData)
		{
			this.Header = header;
			this.RobotHoldStr = toolData.RobotHoldValue;
			// The comparison ignores case, so "TRUE" and "True" set the flag. Any other text,
			// including unexpected text, leaves it false.
			if (this.RobotHoldStr.ToLower().Equals("true"))
			{
				this.RobotHoldFlag = true;
			}
			else
			{
				this.RobotHoldFlag = false;
			}
			
			// For example, 12.34567 is rounded to 12.346 before formatting.
			this.TranslationX = Math.Round(toolData.Position.X,3).ToString(RapidProgram.NumberFormatInfo);
			this.TranslationY = Math.Round(toolData.Position.Y, 3).ToString(RapidProgram.NumberFormatInfo);
			this.TranslationZ = Math.Round(toolData.Position.Z, 3).ToString(RapidProgram.NumberFormatInfo);
			
			this.OrientationX = Math.Round(toolData.RotationEulerZYX.X, 3).ToString(RapidProgram.NumberFormatInfo);
			this.OrientationY = Math.Round(toolData.RotationEulerZYX.Y, 3).ToString(RapidProgram.NumberFormatInfo);
			this.OrientationZ = Math.Round(toolData.RotationEulerZYX.Z, 3).ToString(RapidProgram.NumberFormatInfo);
			
			// Not rounded, unlike translation and orientation, so full float precision is written.
			this.CenterOfGravityX = toolData.CenterOfGravity.X.ToString(RapidProgram.NumberFormatInfo);
			this.CenterOfGravityY = toolData.CenterOfGravity.Y.ToString(RapidProgram.NumberFormatInfo);
			this.CenterOfGravityZ = toolData.CenterOfGravity.Z.ToString(RapidProgram.NumberFormatInfo);

			// Kept as text and emitted verbatim by ToString; it is never parsed here.
			this.AxesOfMomentValue = toolData.AxesOfMomentValue;

			this.Weight = toolData.Weight.ToString(RapidProgram.NumberFormatInfo);

			this.InertiaX = toolData.InertiaX.ToString(RapidProgram.NumberFormatInfo);
			this.InertiaY = toolData.InertiaY.ToString(RapidProgram.NumberFormatInfo);
			this.InertiaZ = toolData.InertiaZ.ToString(RapidProgram.NumberFormatInfo);
		}

		public String Header { get; set; }

		public String RobotHoldStr { get; set; }
		/// <summary>
		/// Both the flag and the original text are kept, so ToString can keep the original spelling
		/// when it agrees with the flag.
		/// </summary>
		public bool RobotHoldFlag { get; set; }

		private string _translationX;

		/// <summary>
		/// Notifies listeners, so values written after construction by the dialog's Apply reach
		/// bound controls. The plain auto-properties below raise nothing when set.
		/// </summary>
		public String TranslationX
		{
			get { return _translationX; }
			set
			{
				_translationX = value;
				OnPropertyChanged("TranslationX");
			}
		}

		private string _translationY;

		public String TranslationY
		{
			get { return _translationY; }
			set
			{
				_translationY = value;
				OnPropertyChanged("TranslationY");
			}
		}

		private string _translationZ;

		public String TranslationZ
		{
			get { return _translationZ; }
			set
			{
				_translationZ = value;
				OnPropertyChanged("TranslationZ");
			}
		}

		public String OrientationX { get; set; }
		public String OrientationY { get; set; }
		public String OrientationZ { get; set; }
		public String CenterOfGravityX { get; set; }
		public String CenterOfGravityY { get; set; }
		public String CenterOfGravityZ { get; set; }
		public String AxesOfMomentValue { get; set; }
		public String Weight { get; set; }
		public String InertiaX { get; set; }
		public String InertiaY { get; set; }
		public String InertiaZ { get; set; }

		public override String ToString()
		{
			StringBuilder toStringBuilder = new StringBuilder();
			toStringBuilder.Append("[");
			String robotHold = (RobotHoldFlag ? "true" : "false");
			// For example, with RobotHoldStr "TRUE", a true flag emits "TRUE" and a false flag
			// emits "false".
			robotHold = (RobotHoldStr.ToLower().Equals(robotHold) ? RobotHoldStr : robotHold);
			toStringBuilder.Append(robotHold);
			toStringBuilder.Append(",[[");
			toStringBuilder.Append(this.TranslationX);
			toStringBuilder.Append(",");
			toStringBuilder.Append(this.TranslationY);
			toStringBuilder.Append(",");
			toStringBuilder.Append(this.TranslationZ);
			toStringBuilder.Append("],[");
			var quatInstr = Calculations.EulerZYXToQuaternion(
				new Microsoft.Xna.Framework.Vector3((float)Convert.ToDouble(this.OrientationX, RapidProgram.NumberFormatInfo),
													(float)Convert.ToDouble(this.OrientationY, RapidProgram.NumberFormatInfo),
													(float)Convert.ToDouble(this.OrientationZ, RapidProgram.NumberFormatInfo)));
			// The quaternion is written W first, then X, Y and Z, each rounded to 6 decimals.
			toStringBuilder.Append(Math.Round(quatInstr.W, 6).ToString(RapidProgram.NumberFormatInfo));
			toStringBuilder.Append(",");
			toStringBuilder.Append(Math.Round(quatInstr.X,6).ToString(RapidProgram.NumberFormatInfo));
			toStringBuilder.Append(",");
			toStringBuilder.Append(Math.Round(quatInstr.Y,6).ToString(RapidProgram.NumberFormatInfo));
			toStringBuilder.Append(",");
			toStringBuilder.Append(Math.Round(quatInstr.Z,6).ToString(RapidProgram.NumberFormatInfo));
			toStringBuilder.Append("]],[");
			toStringBuilder.Append(this.Weight);
			toStringBuilder.Append(",[");
			toStringBuilder.Append(this.CenterOfGravityX);
			toStringBuilder.Append(",");
			toStringBuilder.Append(this.CenterOfGravityY);
			toStringBuilder.Append(",");
			toStringBuilder.Append(this.CenterOfGravityZ);
			toStringBuilder.Append("],");
			toStringBuilder.Append(this.AxesOfMomentValue);
			toStringBuilder.Append(",");
			toStringBuilder.Append(this.InertiaX);
			toStringBuilder.Append(",");
			toStringBuilder.Append(this.InertiaY);
			toStringBuilder.Append(",");
			toStringBuilder.Append(this.InertiaZ);
			// The result has the shape
			// [hold,[[tx,ty,tz],[qw,qx,qy,qz]],[weight,[cx,cy,cz],axes,ix,iy,iz]].
			toStringBuilder.Append("]]");
			return toStringBuilder.ToString();
		}
	}
}
