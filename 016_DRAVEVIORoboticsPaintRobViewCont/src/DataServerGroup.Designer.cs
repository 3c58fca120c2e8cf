namespace DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup
{
    public partial class DataServerGroup
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Component initializer
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
