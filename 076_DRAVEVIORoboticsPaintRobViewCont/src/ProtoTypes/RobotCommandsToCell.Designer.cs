using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    partial class RobotCommandsToCell
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Designer Properties

        
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Appearance")]
        public string ButtonText
        {
            get
            {
                return this.button.Text;
            }
            set
            {
                this.button.Text = value;
            }
        }
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DesignerSerializationVisibility(
                    System.ComponentModel.DesignerSerializationVisibility.Visible), DesignerVisible(true),
        global::DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute.ChangePropertyAction("Change background color of the control")]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                this.button.BackColor = value;
            }
        }
        [System.ComponentModel.DesignerSerializationVisibility(
                    System.ComponentModel.DesignerSerializationVisibility.Visible), DesignerVisible(true)]
        [System.ComponentModel.Category("Appearance")]
        public override System.Windows.Forms.ImageLayout BackgroundImageLayout
        {
            get
            {
                return this.button.BackgroundImageLayout;
            }
            set
            {
                this.button.BackgroundImageLayout = value;
            }
        }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Appearance")]
        public System.Drawing.Image Image
        {
            get
            {
                return this.button.BackgroundImage;
            }
            set
            {
                this.button.BackgroundImage = value;
            }
        }
        [System.ComponentModel.DesignerSerializationVisibility(
                    System.ComponentModel.DesignerSerializationVisibility.Visible), DesignerVisible(true)]
        [System.ComponentModel.Category("Appearance")]
        public System.Windows.Forms.FlatStyle FlatStyle
        {
            get
            {
                return this.button.FlatStyle;
            }
            set
            {
                this.button.FlatStyle = value;
            }
        }

        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command")]
        public PaintCommandIds Command { set; get; }

        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg1
        {
            get
            {
                return 4;
            }
        }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg2 { set; get; }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg3 { set; get; }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg4 { set; get; }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg5 { set; get; }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg6 { set; get; }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg7 { set; get; }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg8 { set; get; }
        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command Defaults")]
        public Int32 Arg9 { set; get; }
        #endregion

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button
            // 
            this.button.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button.Location = new System.Drawing.Point(0, 0);
            this.button.Margin = new System.Windows.Forms.Padding(0);
            this.button.Name = "button";
            this.button.Size = new System.Drawing.Size(75, 23);
            this.button.TabIndex = 0;
            this.button.Text = "Click";
            this.button.UseVisualStyleBackColor = true;
            this.button.Click += new System.EventHandler(this.button_Click);
            // 
            // RobotCommandsToCell
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.button);
            this.Name = "RobotCommandsToCell";
            this.Size = new System.Drawing.Size(75, 23);
            this.ResumeLayout(false);
        }


        #endregion

        private System.Windows.Forms.Button button;

        #region events
        private void button_Click(object sender, EventArgs e)
        {
            if (CellGroup == null ) return;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                lock (_lockObject)
                {
                    IEnumerable<IMachine> machines = this.CellGroup.GetMachinesNotOnBypass();

                    System.Threading.Tasks.Parallel.ForEach(machines, machine =>
                    {
                        IPaint iPaint = machine.GetProcess<IPaint>();
                        if (iPaint != null && iPaint.PaintCommands != null)
                        {
                            this.CellGroup.AddLogMessage(String.Format("Machine:{0} sending command {1}: {2}", machine.Name, Command.ToString(), (int)Command));
                            bool success = iPaint.PaintCommands.Execute(GetCommand(), GetArgs());
                            if (!success)
                            {
                                this.CellGroup.SetError(this.ErrorCode);
                            }
                            this.CellGroup.AddLogMessage(String.Format("{3}Machine:{0} sent command {1} with args {2}", machine.Name, Command.ToString(), GetArgsString(), success ? "SUCCESS " : "FAILED: "));
                        }
                    });
                }
            });
        }

        #endregion



        /// <summary>
        /// command for robot, taken from the command signal when UseCommandSignal is set, 
        /// </summary>
        private PaintCommandIds GetCommand()
        {
            if (UseCommandSignal)
            {
                var tag = CellGroup.GetCommandTag();
                if (Enum.IsDefined(typeof(PaintCommandIds), tag.InternalValue))
                {
                    return (PaintCommandIds)tag.InternalValue;
                }
                return default(PaintCommandIds);
            }
            return Command;
        }

        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command")]
        public bool UseCommandSignal { set; get; }

        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command")]
        public CellGroup CellGroup { set; get; }


        [DesignerVisible(true)]
        [System.ComponentModel.Category("Command")]
        public UInt32 ErrorCode { set; get; }


        private int[] GetArgs()
        {
            var r = new int[8];
            // get args 
            for (int i = 2; i < r.Length + 2; i++)
            {
                var v = GetArg(i);
                if (v == -1)
                {
                    var x = this.CellGroup.GetArg(i);
                    if (x != null)
                    {
                        v = x.InternalValue;
                    }
                }
                r[i - 2] = v;
            }
            return r;
        }

        private Int32 GetArg(int argNum)
        {
            switch (argNum)
            {
                case 1:
                    return Arg1;
                case 2:
                    return Arg2;
                case 3:
                    return Arg3;
                case 4:
                    return Arg4;
                case 5:
                    return Arg5;
                case 6:
                    return Arg6;
                case 7:
                    return Arg7;
                case 8:
                    return Arg8;
                case 9:
                    return Arg9;
                default:
                    return -1;
            }
        }
        private String GetArgsString()
        {
            StringBuilder sb = new StringBuilder();
            int[] arr = GetArgs();
            for(int i = 0; i < arr.Length; i++)
            {
                sb.Append(arr[i]);
                sb.Append(",");
            }
            return sb.ToString(0, sb.Length - 1);
        }
    }
}
