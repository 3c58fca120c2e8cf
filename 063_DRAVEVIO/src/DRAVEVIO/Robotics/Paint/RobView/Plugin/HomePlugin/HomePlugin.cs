/*
 * Hosts a WPF control inside a Windows Forms plugin page registered as Home. InitializeComponent
 * fills the form with an ElementHost whose child is a HomePluginWPF control. Each activation asks
 * that control to load its news feed and clears its update text.
 */
using System;


using System.Windows;

using System.ComponentModel;


using System.Drawing;



using System.Windows.Forms;


using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

using System.Windows.Forms.Integration;

using MenuForm;



namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.HomePlugin

{
  [PluginInfo("Home", null, "Resources.home16.png", null, Vendors.DRAVEVIO)]
  public class HomePlugin : PluginBase

  { 

    public HomePlugin()
    {

      InitializeComponent();
    }



    protected override void OnPluginActivate(object sender, ActivationData activationdata)

    {

      // The base runs first; any exception from starting the feed refresh is logged as a warning
      // instead of escaping activation.
      base.OnPluginActivate(sender, activationdata);
      try

      {

        homePluginWPF1.GetRSSFeed();

        // Clearing both values drops an earlier update message; setting NewVersion also reapplies
        // its text styling.
        homePluginWPF1.UpdateInfo = "";

        homePluginWPF1.NewVersion = "";

      }

      catch (Exception ex){
        Logger.Internal.LogWarningMessage("HomePlugin", "Activation error: " + ex.Message);
      }

    }



    /// <summary>

    /// Clean up any resources being used.

    /// </summary>

    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>


    protected override void Dispose(bool disposing)
    {

      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }



    #region Windows Form Designer generated code

    /// <summary>

    /// Required method for Designer support - do not modify

    /// the contents of this method with the code editor.

    /// </summary>

    private void InitializeComponent()

    {

      this.elementHost1 = new ElementHost();

      this.homePluginWPF1 = new HomePluginWPF();

      this.SuspendLayout();

      // 

      // elementHost1

      //

      this.elementHost1.Dock = DockStyle.Fill;

      this.elementHost1.BackColor = System.Drawing.Color.White;
      this.elementHost1.Location = new System.Drawing.Point(0, 0);

      this.elementHost1.Name = "elementHost1";

      this.elementHost1.Size = new System.Drawing.Size(712, 317);

      this.elementHost1.TabIndex = 0;

      this.elementHost1.Text = "elementHost1";

      this.elementHost1.Child = this.homePluginWPF1;

      // 

      // HomePlugin

      // 

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

      this.AutoScaleMode = AutoScaleMode.Font;

      this.BackColor = System.Drawing.Color.White;
      this.ClientSize = new System.Drawing.Size(712, 317);

      this.Controls.Add(this.elementHost1);

      this.Name = "HomePlugin";

      this.Text = "HomePlugin";

      this.ResumeLayout(false);

    }

    #endregion



    private IContainer components = null;

    private ElementHost elementHost1;

    /// <summary>
    /// Created in InitializeComponent and shown through elementHost1.
    /// </summary>
    private HomePluginWPF homePluginWPF1;



  }

}
