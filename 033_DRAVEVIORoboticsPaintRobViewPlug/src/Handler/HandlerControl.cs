/*
 * Shows a selected CBS object as a drawn picture of its arm and grippers, plus labels for angle,
 * vertical position and calibration state. SetActiveCBS moves the two change-event subscriptions
 * from the old object to the new one, lays out the labels for the CBS type, then draws the current
 * arm state. The arm-changed event redraws the picture and labels, and the data-changed event
 * updates the calibration bullet. Each method that touches controls re-posts itself with
 * BeginInvoke when called off the UI thread, because the events may be raised on another thread.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.Handler
{
	public partial class HandlerControl : UserControl
	{
		ICBS m_CBS = null;
		/// <summary>
		/// Calibration state last shown; it starts false to match the red bullet set by the
		/// designer, so the image is only replaced when the state flips.
		/// </summary>
		bool m_LastCalibStatus = false;

		public HandlerControl()
		{
			InitializeComponent();
			// Clears the designer's placeholder arm image so nothing is drawn until a CBS is set.
			pictureBox1.Image = null;
		}

		public void SetActiveCBS(ICBS cbs)
		{
			if (m_CBS != null)
			{
				// Unsubscribing before the swap stops the old object from still driving this
				// control; removal works with a new delegate because delegates compare by target
				// and method.
				m_CBS.OnArmChanged -= new ChangedDelegate(m_CBS_OnArmChanged);
				m_CBS.OnCBSDataChanged -= new ChangedDelegate(m_CBS_OnCBSDataChanged);
			}

			m_CBS = cbs;
			// Runs before SetArmData so the labels are shown or moved for the new type before
			// their text is filled.
			UpdateGUIonCBStype();	//we need to show/hide some labels fist....

			if (m_CBS != null)
			{
				m_CBS.OnArmChanged += new ChangedDelegate(m_CBS_OnArmChanged);
				m_CBS.OnCBSDataChanged += new ChangedDelegate(m_CBS_OnCBSDataChanged);
			}
			SetArmData();			
		}
		private void UpdateGUIonCBStype()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(UpdateGUIonCBStype));
				return;
			}
			// A null CBS falls in this branch too, so the calibration items are hidden but the
			// angle label still returns to its lower row; CBS types other than these two leave the
			// layout unchanged.
			if (m_CBS == null || m_CBS.CBSType == CBSType.Cylinder)
			{
				picCalibratedStatus.Visible = txtCalibrated.Visible = (m_CBS == null) ? false : true;	// only show them if we have a valid CBS object
				lbAnglePos.Location = new Point(116, 35);
				lbVerticalPos.Visible = false;
			}
			else if (m_CBS.CBSType == CBSType.LongArm)
			{
				picCalibratedStatus.Visible = txtCalibrated.Visible = false;
				// Long arm has no calibration row, so angle moves to the top row and the vertical
				// label takes its old place at y 35.
				lbAnglePos.Location = new Point(116, 10);
				lbVerticalPos.Visible = true;
			}
		}

		private void SetArmData()
		{			
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(SetArmData));
				return;
			}
			lbAnglePos.Visible = (m_CBS == null) ? false : true;
			if (m_CBS != null)
			{
				// Values are rounded to two decimals, so an angle of 12.3456 shows as "12.35°".
				lbAnglePos.Text = Translation.GetString("Angle") + ": " + Math.Round(m_CBS.ArmAnglePosition, 2).ToString() + "°";
				lbVerticalPos.Text = Translation.GetString("Vertical") + ": " + Math.Round(m_CBS.ArmVerticalPosition, 2).ToString() + "mm";
				DrawHandlerImage();
			}
			else
				pictureBox1.Image = null;		//Just remove the image when disconnected
		}

		/// <summary>
		/// Calculate values for scaling the picturebox view of the CBS 
		/// </summary>
		private int ScaledVerticalArmPosition()
		{
			if (m_CBS.CBSType == CBSType.LongArm)
			{
				// Maps 0 to 490 mm onto pixel rows 170 to 0, so higher positions draw higher; for
				// example 245 mm gives 170 × 0.5 = 85.
				double val = 170d * (1f - (float)(m_CBS.ArmVerticalPosition / 490d));
				return (int)val;
			}
			else
				return 75;
		}

		private void DrawHandlerImage()
		{
			// Only reached from SetArmData after its null check.
			if (m_CBS.CBSType == CBSType.Cylinder)
			{
				Bitmap bmp = Properties.Resources.Cylinder;
				if (m_CBS != null)
				{
					Graphics g = Graphics.FromImage(bmp);
					int rasterPos = 0;
					if (m_CBS.GripUpSensor)
						rasterPos = 0;
					else if (m_CBS.GripDownSensor)
						rasterPos = 300 / 2;				// scale down the value
					else
						rasterPos = ScaledVerticalArmPosition();					
					
					// Layers are drawn back to front: arm, then cartridges, then grippers, then
					// the R and L labels on top.
					g.DrawImage(Properties.Resources.Arm, 0, rasterPos);

				// A cartridge is drawn only while that gripper is not closed.
				if (m_CBS.GripLeftCartridgeSensor && !m_CBS.GripLeftClosedSensor)	
					g.DrawImage(Properties.Resources.CartridgeFront,38, rasterPos);	//due to the size difference...

					if (m_CBS.GripRightCartridgeSensor && !m_CBS.GripRightClosedSensor)
						g.DrawImage(Properties.Resources.CartridgeFront, 0, rasterPos);
					
					if (m_CBS.GripLeftClosedSensor)
						g.DrawImage(Properties.Resources.GripClosed, 38, rasterPos);
					else if (m_CBS.GripLeftOpenSensor)
						g.DrawImage(Properties.Resources.GripOpen, 0, rasterPos);
					else	//us this one to force a repaint...
						g.DrawImage(Properties.Resources.GripClosed, 38, rasterPos);
					
					if (m_CBS.GripRightClosedSensor)
						g.DrawImage(Properties.Resources.GripClosed, 0, rasterPos);
					else if (m_CBS.GripRightOpenSensor)					
						g.DrawImage(Properties.Resources.GripOpen, -38, rasterPos);
					else	//us this one to force a repaint...
						g.DrawImage(Properties.Resources.GripClosed, 0 , rasterPos);


					g.DrawString("R", Font, Brushes.White, 10, rasterPos + 15);
					g.DrawString("L", Font, Brushes.White, 48, rasterPos + 15);
				}
				pictureBox1.Image = bmp;
			}
			if (m_CBS.CBSType == CBSType.LongArm)
			{
				Bitmap bmp = Properties.Resources.Base;
				if (m_CBS != null)
				{
					Graphics g = Graphics.FromImage(bmp);
					int rasterPos = 0;
					if (m_CBS.GripUpSensor)
						rasterPos = 0;
					else if (m_CBS.GripDownSensor)
						rasterPos = 170;
					else					
						rasterPos = ScaledVerticalArmPosition();
					// The base is drawn after the long arm so it covers the arm's upper part.
					g.DrawImage(Properties.Resources.LongArm, 0, rasterPos);
					g.DrawImage(Properties.Resources.Base, 0, 0);

					// Cartridges sit 12 pixels above the gripper row here.
					if (m_CBS.GripLeftCartridgeSensor && !m_CBS.GripLeftClosedSensor)
						g.DrawImage(Properties.Resources.CartridgeFront, 38, rasterPos - 12);	//due to size

					if (m_CBS.GripRightCartridgeSensor && !m_CBS.GripRightClosedSensor)
						g.DrawImage(Properties.Resources.CartridgeFront, 0, rasterPos - 12);

					if (m_CBS.GripLeftClosedSensor)
						g.DrawImage(Properties.Resources.GripperClosed, 38, rasterPos);
					else if (m_CBS.GripLeftOpenSensor)
						g.DrawImage(Properties.Resources.GripperOpen, -2.5f, rasterPos);
					else	//us this one to force a repaint...
						g.DrawImage(Properties.Resources.GripperClosed, 38, rasterPos);

					if (m_CBS.GripRightClosedSensor)
						g.DrawImage(Properties.Resources.GripperClosed, 0, rasterPos);
					else if (m_CBS.GripRightOpenSensor)

						g.DrawImage(Properties.Resources.GripperOpen, -40.5f, rasterPos);
					else	//us this one to force a repaint...
						g.DrawImage(Properties.Resources.GripperClosed, 0, rasterPos);

					g.DrawString("R", Font, Brushes.Black, 8, rasterPos + 2);
					g.DrawString("L", Font, Brushes.Black, 50, rasterPos + 2);
				}
				pictureBox1.Image = bmp;
			}
		}

		void m_CBS_OnArmChanged(ICBS cbs)
		{
			SetArmData();			
		}
		void m_CBS_OnCBSDataChanged(ICBS cbs)
		{
			SetCalibratedStatus();
		}
		private void SetCalibratedStatus()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(SetCalibratedStatus));
				return;
			}
			if (m_CBS == null)
				return;
			// Compares with the cached state so the image is not replaced on every data event.
			if (m_LastCalibStatus != m_CBS.Calibrated)	// save updates of items...
			{
				picCalibratedStatus.Image = (m_CBS.Calibrated) ? Properties.Resources.bullet_ball_glass_green : Properties.Resources.bullet_ball_glass_red;
				m_LastCalibStatus = m_CBS.Calibrated;
			}
		}
	}
}
