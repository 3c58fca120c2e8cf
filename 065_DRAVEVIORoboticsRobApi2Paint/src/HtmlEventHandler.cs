namespace DRAVEVIO.Robotics.RobApi2.Paint
{

    #region 

    using DRAVEVIO.Robotics.RobApi2.Parser;

    #endregion

    #region Delegates

    /// <summary>
    /// Delegate for notification when a stream whose value is an Html message has been updated.
    /// </summary>
    /// <param name="data">Contains the Html message (type AppState)</param>
    internal delegate void HtmlEventHandler(AppState data);

    #endregion
}
