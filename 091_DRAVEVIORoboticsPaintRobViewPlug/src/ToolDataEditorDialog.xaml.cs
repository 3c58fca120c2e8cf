/*
 * Backs a dialog where a robot tool's data is edited as text, checking each numeric field as it
 * changes and allowing OK only while every field parses. Each numeric text box is paired with an
 * error icon through a dictionary keyed by the text box's Name. The icons' visibility is the only
 * validation state kept, and CheckAllOK reads it back. The change handlers are attached in
 * Window_Loaded, so values present before loading are not checked until they are edited. Apply
 * moves the tool translation along Z' by the entered offset and writes the rounded result into the
 * DataContext view model's translation properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	/// <summary>
	/// Interaction logic for ToolDataEditorDialog.xaml
	/// </summary>
	public partial class ToolDataEditorDialog : Window
	{
		/// <summary>
		/// Holds one entry per validated text box. Tb_TextChanged finds a box's icon here and
		/// CheckAllOK scans every value, so a new numeric field needs an entry in
		/// MakeValueErrorDictionary as well as a handler in EnableChangedEvents.
		/// </summary>
		private Dictionary<String, Image> _valueErrorDictionary = new Dictionary<string, Image>();
		private String _imageErrorText = "Invalid value!";
		/// <summary>
		/// Set only when CheckOffsetValue parses successfully, so after invalid input it keeps the
		/// previous number; Apply is disabled in that state.
		/// </summary>
		private float _sprayDistanceOffsetValue;

		public ToolDataEditorDialog()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because the named controls it reads are assigned
			// there.
			MakeValueErrorDictionary();
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so every listed text box needs a distinct
		/// Name.
		/// </summary>
		private void MakeValueErrorDictionary()
		{
			_valueErrorDictionary.Add(this.tbCenterOfGravityX.Name, this.imageErrorCenterOfGravityX);
			_valueErrorDictionary.Add(this.tbCenterOfGravityY.Name, this.imageErrorCenterOfGravityY);
			_valueErrorDictionary.Add(this.tbCenterOfGravityZ.Name, this.imageErrorCenterOfGravityZ);
			_valueErrorDictionary.Add(this.tbWeight.Name, this.imageErrorWeight);
			_valueErrorDictionary.Add(this.tbTranslationX.Name, this.imageErrorTranslationX);
			_valueErrorDictionary.Add(this.tbTranslationY.Name, this.imageErrorTranslationY);
			_valueErrorDictionary.Add(this.tbTranslationZ.Name, this.imageErrorTranslationZ);
			_valueErrorDictionary.Add(this.tbOrientationX.Name, this.imageErrorOrientationX);
			_valueErrorDictionary.Add(this.tbOrientationY.Name, this.imageErrorOrientationY);
			_valueErrorDictionary.Add(this.tbOrientationZ.Name, this.imageErrorOrientationZ);
			_valueErrorDictionary.Add(this.tbInertiaX.Name, this.imageErrorInertiaX);
			_valueErrorDictionary.Add(this.tbInertiaY.Name, this.imageErrorInertiaY);
			_valueErrorDictionary.Add(this.tbInertiaZ.Name, this.imageErrorInertiaZ);
		}

		public void Translate()
		{
			BindableBase.BeginInvoke(new Action(() =>
			{
				this.Title = Translation.GetString("ToolDataEditorCaption", "Tooldata Editor");
				this.cbRobotHold.Content = Translation.GetString("cbRobotHold", "Robot is holding the tool");
				this.gbCenterOfGravity.Header = Translation.GetString("gbCenterOfGravity", "Center of gravity");
				this.lblWeight.Content = Translation.GetString("lblWeight", "Tool weight");
				this.gbTranslation.Header = Translation.GetString("gbTranslation", "Translation");
				this.gbOrientation.Header = Translation.GetString("gbOrientation", "Orientation (Euler Z Y' X'')");
				this.gbInertia.Header = Translation.GetString("gbInertia", "Inertia");
				this.gbModifySprayDistance.Header = Translation.GetString("gbModifySprayDistance", "Modify spray distance (Z')");
				this.lblSprayDistanceOffset.Content = Translation.GetString("lblSprayDistanceOffset", "Offset:");
				this.btnApply.Content = Translation.GetString("btnApply", "Apply");
				this.btnOK.Content = Translation.GetString("btnOK", "OK");
				this.btnCancel.Content = Translation.GetString("btnCancel", "Cancel");
				// Unlike the other calls, this lookup passes no second argument, so the tooltip
				// text becomes whatever GetString returns for the key alone.
				this._imageErrorText = Translation.GetString("imageError");
			}));
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			EnableChangedEvents();
		}

		private void EnableChangedEvents()
		{
			this.cbRobotHold.Checked += new RoutedEventHandler(this.CbRobotHold_Checked);
			this.tbCenterOfGravityX.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbCenterOfGravityY.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbCenterOfGravityZ.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbWeight.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);            
			this.tbTranslationX.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbTranslationY.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbTranslationZ.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbOrientationX.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbOrientationY.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbOrientationZ.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbInertiaX.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbInertiaY.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
			this.tbInertiaZ.TextChanged  += new TextChangedEventHandler(this.Tb_TextChanged);
		}

		private void BtnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void SetEnableOKButton()
		{

			// OK is enabled exactly when no error icon is visible, whatever the checkbox state.
			if (CheckAllOK())
			{
				this.btnOK.IsEnabled = true;
			}
			else
			{
				this.btnOK.IsEnabled = false;
			}
		}

		private bool CheckAllOK()
		{
			// A Hidden icon counts as no error. For example, typing "abc" into the weight field
			// makes imageErrorWeight visible, Any returns true, and OK stays disabled until that
			// field parses again.
			return !_valueErrorDictionary.Values
										.Where(x => x.Visibility == Visibility.Visible)
										.ToList()
										.Any();
		}

		private void Tb_TextChanged(object sender, TextChangedEventArgs e)
		{
			var textBox = sender as TextBox;
			var textBoxText = textBox.Text;
			Image image;
			// The result of TryGetValue is not checked; every text box wired in
			// EnableChangedEvents has a matching entry, 13 on each side.
			_valueErrorDictionary.TryGetValue(textBox.Name, out image);

			// NumberStyles.Float accepts a sign, a decimal point and an exponent, but no thousands
			// separator.
			float temp;
			// Parses with RapidProgram.NumberFormatInfo, the same format used when saving.
			if (!textBoxText.Equals(String.Empty) && float.TryParse(textBoxText, NumberStyles.Float, RapidProgram.NumberFormatInfo, out temp))
			{
				image.Visibility = Visibility.Hidden;
			}
			else
			{
				image.ToolTip = _imageErrorText;
				image.Visibility = Visibility.Visible;
			}
			// Runs after every edit, so OK always reflects the state of all thirteen icons.
			SetEnableOKButton();
		}

		private void CbRobotHold_Checked(object sender, RoutedEventArgs e)
		{
			SetEnableOKButton();
		}

		private void BtnApply_Click(object sender, RoutedEventArgs e)
		{
			ModifySprayDistance();
		}

		private void TbSprayDistanceValue_TextChanged(object sender, TextChangedEventArgs e)
		{
			SetApplyButton();
		}

		private void SetApplyButton()
		{
			// The && skips the zero test when parsing fails. When parsing succeeds, the test sees
			// the value CheckOffsetValue just stored. For example, "0" leaves Apply disabled
			// because it would not move anything, while "5" enables it.
			if (CheckOffsetValue() && _sprayDistanceOffsetValue != 0)
			{
				this.btnApply.IsEnabled = true;
			}
			else
			{
				this.btnApply.IsEnabled = false;
			}
		}

		private bool CheckOffsetValue()
		{
			bool returnValue = true;

			var textBoxText = this.tbSprayDistanceValue.Text;

			float temp = 0;

			// On success, this also stores the offset that ModifySprayDistance later reads.
			if (!textBoxText.Equals(String.Empty) && float.TryParse(textBoxText, out temp))
			{
				_sprayDistanceOffsetValue = temp;
				this.imageErrorSprayDistance.Visibility = Visibility.Hidden;
			}
			else
			{
				returnValue = false;
				this.imageErrorSprayDistance.ToolTip = _imageErrorText;
				this.imageErrorSprayDistance.Visibility = Visibility.Visible;
			}
			return returnValue;
		}

		/// <summary>
		/// Builds the offset as (0, 0, offset), which is Z' in the tool's orientation. It passes
		/// that offset with the current position and orientation quaternion to
		/// Calculations.CalculateOffsetPosition.
		/// </summary>
		private void ModifySprayDistance()
		{
			// Returns silently unless all six pose fields parse. Weight, centre of gravity and
			// inertia are not required for Apply.
			if (!IsValidNumber(this.tbTranslationX.Text) || !IsValidNumber(this.tbTranslationY.Text) || !IsValidNumber(this.tbTranslationZ.Text)
				|| !IsValidNumber(this.tbOrientationX.Text) || !IsValidNumber(this.tbOrientationY.Text) || !IsValidNumber(this.tbOrientationZ.Text))
			{
				return;
			}
			Vector3 originalPos = new Vector3(
				(float)Convert.ToDouble(this.tbTranslationX.Text, RapidProgram.NumberFormatInfo),
				(float)Convert.ToDouble(this.tbTranslationY.Text, RapidProgram.NumberFormatInfo),
				(float)Convert.ToDouble(this.tbTranslationZ.Text, RapidProgram.NumberFormatInfo));

			// The three text boxes go into X, Y and Z of the vector that is passed as Euler Z Y'
			// X'' angles.
			var orientationQuaternion = Calculations.EulerZYXToQuaternion(
				new Vector3((float)Convert.ToDouble(this.tbOrientationX.Text, RapidProgram.NumberFormatInfo),
							(float)Convert.ToDouble(this.tbOrientationY.Text, RapidProgram.NumberFormatInfo),
							(float)Convert.ToDouble(this.tbOrientationZ.Text, RapidProgram.NumberFormatInfo)));

			var offsetVector = new Vector3(0, 0, this._sprayDistanceOffsetValue);
			var positionWithOffsetVector = Calculations.CalculateOffsetPosition(originalPos, orientationQuaternion, offsetVector);

			ToolDataEditorViewModel viewModel = this.DataContext as ToolDataEditorViewModel;
			// Rounded to 3 decimals, like the constructor's values. Each press starts from the
			// current fields, so pressing Apply twice applies the offset twice.
			viewModel.TranslationX = Math.Round(positionWithOffsetVector.X, 3).ToString(RapidProgram.NumberFormatInfo);
			viewModel.TranslationY = Math.Round(positionWithOffsetVector.Y, 3).ToString(RapidProgram.NumberFormatInfo);
			viewModel.TranslationZ = Math.Round(positionWithOffsetVector.Z, 3).ToString(RapidProgram.NumberFormatInfo);
		}

		private static bool IsValidNumber(string text)
		{
			double temp;
			// Unlike the text box handlers, this parses as double, but it uses the same style and
			// format, and it rejects empty text.
			return double.TryParse(text, NumberStyles.Float, RapidProgram.NumberFormatInfo, out temp);
		}
	}
}
