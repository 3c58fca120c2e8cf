namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    /// <summary>
    /// Interface for classes containing Text property only.
    /// </summary>
    public interface INode
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        string Text { get;  set; }
    }
}
