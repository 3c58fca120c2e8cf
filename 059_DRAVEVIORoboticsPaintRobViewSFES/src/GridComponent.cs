namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

    /// <summary>
    /// Draws a XY-plane grid in the scene. The grid is a helper and
    /// is not a part of the program being inspected in the 3D-scene
    /// window.
    /// </summary>
    public class GridComponent : DrawableComponent
    {
        #region Fields
        /// <summary>
        /// Fallback diameter used when the scene reports a non-finite diameter.
        /// </summary>
        Vector3 _defaulDiameter = new Vector3(2000f, 2000f, 2000f);
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public GridComponent(Scene scene)
            : base(scene)
        {
            this.Name = "GridComponent";
        }
        #endregion Constructors

        #region Methods
        public override void Draw()
        {
            this.DrawGrid(this.Scene.SceneDiameter,this.Scene.Center);
        }

        /// <summary>
        /// Draws a grid on the XY-plane of the world coordinates.
        /// </summary> 
        void DrawGrid(Vector3 diameter, Vector3 center)
        {
            try
            {
                // For some reason sometimes the diameter comes as
                // NaN and that cause an additional draw call after
                // the safe array limit. This is a fail safe brake that
                // should never hit if everything works right.
                // To our understanding the diameter-method is buggy.
                if (!LegalVectorValues(diameter))
                {
                    diameter = this._defaulDiameter;
                }
                // Get the required amount (even) of vertices to draw a whole
                // grid. The grid size follows the scene diameter so that the
                // grid does not run out of the window when zooming in.
                int vertice_count = (int)(Math.Max(diameter.X, diameter.Y) / 500f) * 4;            
                // The count is kept at 28 or more, plus 16 more, so it is always a multiple of 4
                // and at least 44. That makes the loop below fill whole groups of four. For
                // example, 24 becomes 28 + 16 = 44, which gives 11 sections and a width of 5000.
                vertice_count = Math.Max(vertice_count, 28) + 16;
                VertexPositionColor[] verts = new VertexPositionColor[vertice_count];
                int gridSectionCount = vertice_count / 4;

                float gridSectionSize = 500f;
                float gridWidth = (gridSectionCount - 1) * gridSectionSize;

                if (!LegalVectorValues(center))
                {
                    center = Vector3.Zero;
                }
                // The start corner is snapped to a multiple of 500, truncating toward zero. Grid
                // lines then sit on fixed world coordinates, and the axis lines fall exactly on
                // zero, where the exact == 0 colour test can match them.
                float x = (int)((center.X - ((gridWidth + gridSectionSize) / 2)) / gridSectionSize) * gridSectionSize;
                float y = (int)((center.Y - ((gridWidth + gridSectionSize) / 2)) / gridSectionSize) * gridSectionSize;
                float z = 0;

                float posCount = 0;

                // The loop body advances i three more times, so each pass writes one line along Y
                // and one along X. The for-increment then moves to the next group of four.
                for (int i = 0; i < vertice_count; i++)
                {
                    Color xColor;
                    if((x + posCount) == 0)
                    {
                        xColor = Color.Green;
                    }
                    else
                    {
                        xColor = Color.Silver;
                    }

                    Color yColor;
                    if((y + posCount) == 0)
                    {
                        yColor = Color.Red;
                    }
                    else
                    {
                        yColor = Color.Silver;
                    }
                    // The line running along Y at this x offset is green when it lies on x = 0.
                    // The line along X at this y offset is red when it lies on y = 0.
                    verts[i++] = new VertexPositionColor(new Vector3(x + posCount, y, z), xColor);
                    verts[i++] = new VertexPositionColor(new Vector3(x + posCount, y + gridWidth, z), xColor);

                    verts[i++] = new VertexPositionColor(new Vector3(x, y + posCount, z), yColor);
                    verts[i] = new VertexPositionColor(new Vector3(x + gridWidth, y + posCount, z), yColor);

                    posCount += gridSectionSize;                    
                }
		        // Drawing a line primitive using vetex array reduces the call count to
                // terms of vertices / 2 -> called primitives.
                this.Scene.DrawUserPrimitives(PrimitiveType.LineList,verts,0,vertice_count/2, true);

                // Show the coordinates of the grid lines.
                for (int i = 4; i < vertice_count; i = i + 4)
                {
                    this.Scene.DrawText(verts[i].Position, "x=" + verts[i].Position.X.ToString(), Color.LightSlateGray);
                    this.Scene.DrawText(verts[i + 2].Position, "y=" + verts[i + 2].Position.Y.ToString(), Color.LightSlateGray);
                }
            }
            catch (Exception ex)
            {
                // Any failure while drawing is logged and the grid is skipped for that frame, so
                // it does not interrupt the scene.
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// True only when all three components are finite.
        /// </summary>
        bool LegalVectorValues(Vector3 vector)
        {
            if (float.IsInfinity(vector.X) || float.IsNaN(vector.X))
            {
                return false;
            }
            if (float.IsInfinity(vector.Y) || float.IsNaN(vector.Y))
            {
                return false;
            }
            if (float.IsInfinity(vector.Z) || float.IsNaN(vector.Z))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
