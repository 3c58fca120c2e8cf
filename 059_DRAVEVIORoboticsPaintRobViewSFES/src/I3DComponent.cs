namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
    /// <summary>
    /// A part of the SFE scene: set up once, then updated every frame (drawable ones are drawn
    /// too, see DrawableComponent).
    /// </summary>
    public interface I3DComponent
    {
        void Initialize();
        void Update();
    }
}
