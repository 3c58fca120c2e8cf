/*
 * Draws a bounding sphere as three wireframe circles, one in each axis plane, all from one shared
 * vertex buffer. Initialize must run once first: it builds a set of unit-radius circles and an
 * unlit, vertex-colored effect. Draw then scales and moves those unit circles to each sphere's
 * radius and center, so one buffer serves every sphere.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
  public static class BoundingSphereRenderer
  {
    static VertexBuffer vertBuffer;
    static BasicEffect effect;
    static int lineCount;

    public static void Initialize(GraphicsDevice graphicsDevice, int sphereResolution)
    {
      effect = new BasicEffect(graphicsDevice);
      effect.LightingEnabled = false;
      effect.VertexColorEnabled = true;

      // Each circle gets room for one extra segment, because the float angle loops below step by
      // an inexact increment and can run one step more than sphereResolution. For example,
      // resolution 30 gives 93 lines and 186 vertices. Any trailing entries left unwritten stay
      // default vertices at the origin and draw as zero-length lines.
      lineCount = (sphereResolution + 1) * 3;

      VertexPositionColor[] pointList = new VertexPositionColor[lineCount * 2];
      float increment = (float)(Math.PI * 2.0) / sphereResolution;

      // create the loop in the X-Y plane
      int i = 0;
      // Each step writes a segment from angle a to a + increment, so consecutive segments share
      // endpoints and the last one closes the circle near 2π.
      for (float a = 0; a < MathHelper.TwoPi; a += increment)
      {
        pointList[i++] = new VertexPositionColor(new Vector3((float)Math.Cos(a),
            (float)Math.Sin(a), 0), Color.Blue);
        pointList[i++] = new VertexPositionColor(new Vector3((float)Math.Cos(a + increment),
            (float)Math.Sin(a + increment), 0), Color.Blue);
      }

      // create the loop in the X-Z plane
      for (float a = 0; a < MathHelper.TwoPi; a += increment)
      {
        pointList[i++] = new VertexPositionColor(new Vector3((float)Math.Cos(a), 0,
            (float)Math.Sin(a)), Color.Red);
        pointList[i++] = new VertexPositionColor(new Vector3((float)Math.Cos(a + increment),
            0, (float)Math.Sin(a + increment)), Color.Red);
      }

      // create the loop in the Y-Z plane
      for (float a = 0; a < MathHelper.TwoPi; a += increment)
      {
        pointList[i++] = new VertexPositionColor(new Vector3(0, (float)Math.Cos(a),
            (float)Math.Sin(a)), Color.Green);
        pointList[i++] = new VertexPositionColor(new Vector3(0, (float)Math.Cos(a + increment),
            (float)Math.Sin(a + increment)), Color.Green);
      }

      // The vertices are uploaded once here and never read back; Draw only binds the buffer.
      vertBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionColor),
          pointList.Length, BufferUsage.WriteOnly);
      vertBuffer.SetData(pointList);
    }

    public static void Draw(this BoundingSphere sphere,
        Matrix view, Matrix projection, Matrix world)
    {
      if (effect == null)
        throw new InvalidOperationException(
            "You must call Initialize before you can render any spheres.");

      effect.GraphicsDevice.SetVertexBuffer(vertBuffer);
      // Scaling comes before translation, so the unit circles grow to the radius around the origin
      // and only then move to the center. For example, radius 2 at (5,0,0) puts the X-Y circle
      // through (7,0,0) and (3,0,0).
      effect.World = (Matrix.CreateScale(sphere.Radius) *
          Matrix.CreateTranslation(sphere.Center));
      effect.View = view;
      effect.Projection = projection;

      // The pass is applied after the matrices are set so that this sphere's transform is the one
      // used by the draw call.
      effect.CurrentTechnique.Passes[0].Apply();
      effect.GraphicsDevice.DrawPrimitives(PrimitiveType.LineList, 0, lineCount);
    }
  }
}
