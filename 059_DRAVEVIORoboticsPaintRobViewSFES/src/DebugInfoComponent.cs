/*
 * Draws a debug text overlay near the bottom-left of the scene showing mouse state, mouse position
 * and a frames-per-second count. It can also mark the origin and the scene center with points. The
 * frame rate comes from counting Draw calls over windows of about one second.
 */
using Microsoft.Xna.Framework;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
  public class DebugInfoComponent : DrawableComponent
  {
    private int _fps;

    private int _fpsCounter;

    private DateTime _lastFPSReset = DateTime.MinValue;

    private bool _showCenter = false;

    private bool _showZero = false;

    private InputComponent _input;

    public DebugInfoComponent(Scene scene, InputComponent input) : base(scene)
    {
      this.Name = "DebugInfoComponent";
      _input = input;
    }

    public override void Update()
    {
      base.Update();
    }
    
    public override void Draw()
    {
      // Text starts 150 pixels above the bottom edge, and each following line is 10 pixels lower.
      int line = ((Scene)this.Scene).Height - 150;

      CalculateFPS();

      this.Scene.DrawText(new Vector2(10, line),
              string.Format("{0}", _input.GetMouseState().ToString()),
              Color.Blue);
      line += 10;
      this.Scene.DrawText(new Vector2(10, line),
              string.Format("{0}", _input.GetMousePosition().ToString()),
              Color.OrangeRed);
      line += 10;

      this.Scene.DrawText(new Vector2(10, line),
          "FPS = " + this._fps.ToString(), Color.Blue);

      this.DrawZero();

      this.DrawCenter();
    }

    private void DrawZero()
    {
      if (this._showZero)
      {
        this.Scene.DrawPoint(Vector3.Zero, 5, Color.Black);
      }
    }

    private void DrawCenter()
    {
      if (this._showCenter)
      {
        this.Scene.DrawPoint(this.Scene.Center, 5, Color.Black);
      }
    }

    private int CalculateFPS()
    {
      // The first call sees a huge gap from DateTime.MinValue, so it resets at once and shows 0
      // until a full second has passed. After that, the count since the last reset is published
      // once more than 1000 ms have gone by; the frame that triggers the reset is not counted.
      double fpsTime = DateTime.Now.Subtract(this._lastFPSReset).TotalMilliseconds;
      if (fpsTime > 1000)
      {
        this._lastFPSReset = DateTime.Now;
        this._fps = this._fpsCounter;
        this._fpsCounter = 0;
      }
      else
      {
        this._fpsCounter++;
      }
      return this._fps;
    }
  }
}
