using System;
using System.ComponentModel;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI;
using System.Windows.Forms;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action
{

	/// <summary>
	/// An action that changes the picture of a control
	/// </summary>
  public class ChangePictureAction : EmptyAction
	{
		Image _image;
    /// <summary>
    /// Constructor.
    /// </summary>
    public ChangePictureAction()
    {
      Name = "Chagne picture";		
    }

		/// <summary>
		/// Gets or sets the new image for the associated control.
		/// </summary>
		public Image Image
		{
			get { return this._image; }
			set { _image = value; }
		}

    /// <summary>
    /// Excecute the ChangePictureAction.
    /// </summary>
    /// <param name="triggerEventArgs"> The eventargs that are passed up from procdure that started the Action</param>
    public override void Excecute(TriggerEventArgs triggerEventArgs)
    {
        // Marshals the change to the control's UI thread. The layout is always set to Stretch,
        // even when no image is set.
        Control.BeginInvokeCheckDisposed(() =>
        {
            Control.BackgroundImageLayout = ImageLayout.Stretch;
            if (Image != null)
            {
                Control.BackgroundImage = Image;
            }
        });
    }

    /// <summary>
    /// Saves the image to a string.
    /// </summary>
    /// <returns>The saved image.</returns>
    protected override string SaveDataToString()
    {
			string image_str = "";
			if (Image != null)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(System.Drawing.Image));

				// The image is converted to bytes through its TypeConverter and then stored as
				// Base64 text, so it fits the text format.
				byte[] imageBytes = (byte[])converter.ConvertTo(null, CultureInfo.InvariantCulture, Image, typeof(byte[]));
				image_str = Convert.ToBase64String(imageBytes);
			}
			// The prefix is written even with no image, which loads back as an empty Base64
			// string.
			return "Image:" + image_str;
    }

    /// <summary>
    /// Loads the image from a string.
    /// </summary>
    /// <param name="actionString">The string to load from.</param>
    protected override void LoadDataFromString(string actionString)
    {
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(System.Drawing.Image));
			// Replace removes every "Image:" occurrence; this cannot occur inside Base64 text
			// because ':' is not a Base64 character.
			actionString = actionString.Replace("Image:", "");
			byte[] imageBytes = Convert.FromBase64String(actionString);
			// An empty string gives zero bytes; the conversion result is cast with 'as', so a
			// result that is not an Image becomes null.
			Image = imageBytes.Length == 0 ? null : converter.ConvertFrom(null, CultureInfo.InvariantCulture, imageBytes) as Image;
    }

    /// <summary>
    /// Gets the controls for editing this class.
    /// </summary>
    /// <returns>The controls for editing this class.</returns>
    public override Control GetActionEditControl()
    {
      DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI.ChangePictureActionControl control = new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI.ChangePictureActionControl();
      control.Databind(this);

      return control;
    }

    /// <summary>
    /// Clones the action.
    /// </summary>
    /// <returns>The cloned action.</returns>
    protected override EmptyAction CloneData()
    {
      ChangePictureAction changePictureAction = new ChangePictureAction();
      // The clone shares the same Image instance.
      changePictureAction.Image = Image;

      return changePictureAction;
    }
  }
}
