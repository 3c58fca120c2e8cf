/*
 * Draws a jointed robot arm model and poses it from an array of joint values. Load picks a model
 * folder from the robot type and sizes a bone-transform buffer. Draw runs under the same lock as
 * Load: it resets that buffer from the model's absolute bone transforms, then overwrites the bones
 * of the meshes named Link1 to Link6, LinkD1 and LinkD2 with chained per-joint matrices, and
 * renders each mesh with the scene's view and projection. Each per-joint matrix comes from a
 * switch on the loaded robot type, with pivots and axes fixed per type, and any type a switch does
 * not list gets Identity. The same chain, started from a fixed per-type point, gives
 * ToolAttachTransform, and SetBaseFrame replaces the base rotation that every pose is built on.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    using System;

    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
    using DRAVEVIO.Robotics.Paint.RobView.Scene;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Robot drawable component
    /// Loads and draw the robot model
    /// Visualizes the movements of the robot based on robot position
    /// </summary>
    public class Robot : ModelComponent
    {
        #region Fields

        /// <summary>
        /// The robot type
        /// </summary>
        private RobotType _robotType = RobotType.None;

        /// <summary>
        /// The scene
        /// </summary>
        private readonly Scene _scene;

        /// <summary>
        /// The lock object
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// The bonetransforms
        /// </summary>
        private Matrix[] _bonetransforms;

        /// <summary>
        /// The robot position
        /// </summary>
        private double[] _robotPosition;

        /// <summary>
        /// The tool attach transform
        /// Identify the position of the tool coordinate relative to the base (relative to the robot)
        /// </summary>
        private Matrix _toolAttachTransform = Matrix.Identity;

        /// <summary>
        /// The baseframe
        /// </summary>
        private Matrix _baseframe = Matrix.Identity;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Robot" /> class.
        /// </summary>
        /// <param name="scene">The scene.</param>
        public Robot(Scene scene)
        {
            // The scene supplies the content manager used by Load, and the effect, center,
            // trackball and cull mode used by Draw.
            this._scene = scene;
            // The default base frame is a 90 degree turn about Z. It is the last factor of Draw's
            // rotation matrix, so it acts after the mapping rotations, and SetBaseFrame overwrites
            // it completely.
            this._baseframe = Matrix.CreateRotationZ(MathHelper.ToRadians(90.0f));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the tool attach matrix.
        /// </summary>
        /// <value>
        /// The tool attach matrix.
        /// </value>
        public Matrix ToolAttachTransform
        {
            // This stays Identity until the first Draw with a loaded model, Visible set and a
            // non-null RobotPosition. If RobotPosition is later set to null, it keeps the last
            // value it computed.
            get
            {
                // Matrix is a struct, so callers get a copy and cannot change the stored transform
                // through this property.
                return this._toolAttachTransform;
            }
        }

        /// <summary>
        /// Gets or sets the robot position.
        /// </summary>
        public double[] RobotPosition
        {
            get
            {
                // Returns the stored array itself, not a copy.
                return this._robotPosition;
            }

            set
            {
                // Only the reference is stored, so element changes the caller makes later show up
                // in the next Draw. Values are degrees, read by joint from index 0 upward. Every
                // type except IRB5300_12L_804_530 and None reads index 5, so those types need at
                // least six entries. IRB5300_12L_804_530 reads indices 0 to 2 only, and None reads
                // none.
                this._robotPosition = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the robot model.
        /// </summary>
        /// <param name="robotType">Type of the robot.</param>
        public void Load(RobotType robotType)
        {
            // The lock is shared with Draw, so the type, the model and the bone buffer are never
            // swapped while a frame is being drawn.
            lock (this._lockObject)
            {
                // The type is stored first because every Transformation method switches on it
                // during later Draw calls, even when loading leaves the model null.
                this._robotType = robotType;

                // With None, the model data's Load receives a null sub-path.
                string additionalPath = null;
                if (this._robotType != RobotType.None)
                {
                    // The enum member's name becomes the folder name, so IRB580_12_1000_1620 gives
                    // Robots\IRB580_12_1000_1620. Renaming an enum member therefore changes which
                    // content is looked up.
                    additionalPath = "Robots\\" + robotType.ToString();
                }

                // Content is loaded through the scene's ContentManager.
                this._modelData.Load(this._scene.ContentManager, additionalPath);

                // If the model is still null, the previous buffer is kept. Draw returns early in
                // that case, so the buffer is never used then.
                if (this._modelData.Model != null)
                {
                    // The buffer gets one slot per bone and is reallocated on every successful
                    // load, so its length matches the model now loaded.
                    this._bonetransforms = new Matrix[this._modelData.Model.Bones.Count];
                }
            }
        }

        /// <summary>
        /// Draws the robot component.
        /// </summary>
        public override void Draw()
        {
            // Uses the same lock as Load, so the model and buffer cannot change midway through a
            // draw.
            lock (this._lockObject)
            {
                // Nothing is drawn while the component is hidden or has no model, and
                // ToolAttachTransform is not updated in that case.
                if (!this.Visible || this._modelData.Model == null)
                {
                    return;
                }

                // Sets counter-clockwise culling on the scene before the meshes are drawn.
                this._scene.SetCullMode(CullMode.CullCounterClockwiseFace);

                // XNA multiplies row vectors, so these factors act from left to right: the
                // mapping's X angle plus 90 degrees, then the Y angle, then the Z angle, then the
                // base frame. For example, with all mapping angles 0 and the default base frame,
                // the model turns 90 degrees about X and then 90 degrees about Z.
                var rotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(this._modelData.MappingData.RotXDegrees + 90.0f)) * Matrix.CreateRotationY(MathHelper.ToRadians(this._modelData.MappingData.RotYDegrees)) * Matrix.CreateRotationZ(MathHelper.ToRadians(this._modelData.MappingData.RotZDegrees))
                                     * this._baseframe;
                // The millimetre offsets are divided by ScaleFactor because scaleMatrix multiplies
                // everything by ScaleFactor afterwards. For example, TransXmm 500 with ScaleFactor
                // 0.5 becomes 1000 here and is back to 500 after scaling.
                var translationMatrix = Matrix.CreateTranslation(this._modelData.MappingData.TransXmm / this._modelData.MappingData.ScaleFactor, this._modelData.MappingData.TransYmm / this._modelData.MappingData.ScaleFactor, this._modelData.MappingData.TransZmm / this._modelData.MappingData.ScaleFactor);
                var scaleMatrix = Matrix.CreateScale(this._modelData.MappingData.ScaleFactor);
                // View and projection are taken from the scene effect once and given to every mesh
                // effect below.
                Matrix projection = this._scene.Effect.Projection;
                Matrix view = this._scene.Effect.View;
                // The world matrix applies, in order: the mapping rotation with the base frame,
                // the mapping offset, a shift that moves the scene center to the origin, the
                // trackball's matrix, and finally the scale.
                var world = Matrix.Identity * rotationMatrix * translationMatrix * Matrix.CreateTranslation(-this._scene.Center) * this._scene.TrackBall.GetViewMatrix() * scaleMatrix;
                // This uses the same rotation, offset and scale as world, but leaves out the
                // scene-center shift and the trackball. ToolAttachTransform therefore does not
                // depend on the camera.
                var toolAttachMatrix = Matrix.Identity * rotationMatrix * translationMatrix * scaleMatrix;

                // Refills every slot with the model's absolute bone transforms, which undoes last
                // frame's overrides. Bones not overwritten below, and all bones while
                // RobotPosition is null, are drawn in that pose.
                this._modelData.Model.CopyAbsoluteBoneTransformsTo(this._bonetransforms);

                // Without a joint array the model is drawn unposed and the tool transform is left
                // as it was.
                if (this._robotPosition != null)
                {
                    // Link1, Link2 and Link3 are read with Value and no check. When RobotPosition
                    // is set, the model must contain meshes with these names, or
                    // InvalidOperationException is thrown. All later links are optional.
                    int? boneIndex = this.GetBoneIndex("Link1");
                    // Each link's bone is its stored model-data transform, then its own joint
                    // matrix, then the matrices of every joint nearer the base. With row vectors
                    // the link's own joint acts first and joint 1 acts last, so turning joint 1
                    // carries every outer link with it.
                    this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLink1();

                    boneIndex = this.GetBoneIndex("Link2");
                    this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLink2() * this.TransformationLink1();

                    boneIndex = this.GetBoneIndex("Link3");
                    // Link3 is carried by joints 2 and 1. For IRB5300_12L_804_530 its own factor
                    // is a translation instead of a rotation.
                    this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLink3() * this.TransformationLink2() * this.TransformationLink1();

                    boneIndex = this.GetBoneIndex("Link4");
                    if (boneIndex != null)
                    {
                        // Link4 and Link4a get the same chain, so two meshes can both follow the
                        // fourth joint.
                        this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLink4() * this.TransformationLink3() * this.TransformationLink2() * this.TransformationLink1();
                    }

                    boneIndex = this.GetBoneIndex("Link4a");
                    if (boneIndex != null)
                    {
                        this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLink4() * this.TransformationLink3() * this.TransformationLink2() * this.TransformationLink1();
                    }

                    // A mesh named Link5a is preferred. A mesh named Link5 is used only when
                    // Link5a is absent, and either one gets the Link5a chain.
                    boneIndex = this.GetBoneIndex("Link5a");
                    if (boneIndex == null)
                    {
                        boneIndex = this.GetBoneIndex("Link5");
                    }

                    if (boneIndex != null)
                    {
                        this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLink5a() * this.TransformationLink4() * this.TransformationLink3() * this.TransformationLink2() * this.TransformationLink1();
                    }

                    boneIndex = this.GetBoneIndex("Link5b");
                    if (boneIndex != null)
                    {
                        // The Link5b and Link6 chains include both wrist matrices. For types whose
                        // TransformationLink5b returns Identity, that factor has no effect.
                        this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLink5b() * this.TransformationLink5a() * this.TransformationLink4() * this.TransformationLink3() * this.TransformationLink2() * this.TransformationLink1();
                    }

                    boneIndex = this.GetBoneIndex("Link6");
                    if (boneIndex != null)
                    {
                        this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLink6() * this.TransformationLink5b() * this.TransformationLink5a() * this.TransformationLink4() * this.TransformationLink3() * this.TransformationLink2() * this.TransformationLink1();
                    }

                    boneIndex = this.GetBoneIndex("LinkD1");
                    if (boneIndex != null)
                    {
                        // LinkD1 is carried by LinkD2's joint and joint 1, not by Link2 or Link3.
                        // Only the IRB580 and IRB540 types give it non-Identity factors.
                        this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLinkD1() * this.TransformationLinkD2() * this.TransformationLink1();
                    }

                    boneIndex = this.GetBoneIndex("LinkD2");
                    if (boneIndex != null)
                    {
                        this._bonetransforms[boneIndex.Value] = this._modelData.Bonetransforms[boneIndex.Value] * this.TransformationLinkD2() * this.TransformationLink1();
                    }

                    // The tool point starts at the fixed per-type translation, is carried by the
                    // whole joint chain from Link6 down to Link1, and is then placed by
                    // toolAttachMatrix.
                    this._toolAttachTransform = Matrix.Identity * this.TransformationToolAttachmentPoint() * this.TransformationLink6() * this.TransformationLink5b() * this.TransformationLink5a() * this.TransformationLink4() * this.TransformationLink3() * this.TransformationLink2() * this.TransformationLink1() * toolAttachMatrix;
                }

                // The first pass of the scene effect is applied before the meshes draw with their
                // own effects.
                this._scene.Effect.CurrentTechnique.Passes[0].Apply();

                foreach (ModelMesh mesh in this._modelData.Model.Meshes)
                {
                    // The foreach casts each mesh effect to BasicEffect, so a mesh carrying any
                    // other effect type throws InvalidCastException.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // The mesh's parent bone index picks its transform from the buffer. This
                        // is why GetBoneIndex must return bone indices that line up with the
                        // meshes.
                        effect.World = this._bonetransforms[mesh.ParentBone.Index] * world;
                        effect.View = view;
                        effect.Projection = projection;

                        // Lighting and specular settings are reapplied to every effect on every
                        // frame.
                        effect.EnableDefaultLighting();
                        effect.PreferPerPixelLighting = true;
                        effect.SpecularPower = 32;
                        effect.SpecularColor = new Vector3(0.4f, 0.4f, 0.4f);
                    }

                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Gets the index of the bone.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Returns an integer</returns>
        private int? GetBoneIndex(string name)
        {
            // Meshes are looked up by name. A name that is not found gives null, which Draw treats
            // as an absent link.
            bool foundMesh = this._modelData.Model.Meshes.TryGetValue(name, out ModelMesh boneMesh);
            if (foundMesh)
            {
                // The mesh's position in the collection plus one is used as the bone index, so
                // bone 0 is never targeted. For example, the third mesh (index 2) maps to bone 3.
                return this._modelData.Model.Meshes.IndexOf(boneMesh) + 1;
            }

            return null;
        }

        #region Transformations

        /// <summary>
        /// Transformations the link1.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLink1()
        {
            // Identity is returned for None and for any type that no case lists.
            Matrix matrix = Matrix.Identity;

            // Every listed type turns about the Y axis through the origin by position 0, with no
            // sign change. For example, 30 degrees becomes about 0.5236 radians.
            switch (this._robotType)
            {
                case RobotType.IRB52_12_475_1005:
                case RobotType.IRB52_12_700_1005:
                case RobotType.IRB580_12_1000_1220:
                case RobotType.IRB580_12_1000_1620:
                    matrix = this.RotateAroundPivot(Vector3.Zero, new Vector3(0, 1, 0), MathHelper.ToRadians((float)this._robotPosition[0]));
                    break;
                case RobotType.IRB540_12_1000_1620:
                case RobotType.IRB5300_12L_804_530:
                case RobotType.IRB5400_12_1200_1620:
                case RobotType.IRB5400_13_1200_1620:
                case RobotType.IRB5400_14_1200_1620:
                case RobotType.IRB5400_22_1200_1620:
                case RobotType.IRB5400_23_1200_1620:
                case RobotType.IRB5400_24_1200_1620:
                    matrix = this.RotateAroundPivot(Vector3.Zero, new Vector3(0, 1, 0), MathHelper.ToRadians((float)this._robotPosition[0]));
                    break;
                case RobotType.IRB5500_ProArm_A_1300_1720:
                case RobotType.IRB5500_ProArm_B_1300_1720:
                case RobotType.IRB5500_35A_1300_1720:
                case RobotType.IRB5500_35B_1300_1720:
                    matrix = this.RotateAroundPivot(Vector3.Zero, new Vector3(0, 1, 0), MathHelper.ToRadians((float)this._robotPosition[0]));
                    break;

                case RobotType.None:
                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Transformations the link2.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLink2()
        {
            Matrix matrix = Matrix.Identity;

            // Joint 2 rotates by the negated position 1 about a pivot that depends on the type.
            // The axis is Z for every type except IRB5300_12L_804_530, which uses Y.
            switch (this._robotType)
            {
                case RobotType.IRB52_12_475_1005:
                case RobotType.IRB52_12_700_1005:
                    matrix = this.RotateAroundPivot(new Vector3(150.0f, 486.5f, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)this._robotPosition[1]));
                    break;

                case RobotType.IRB580_12_1000_1220:
                case RobotType.IRB580_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(0, 630, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)this._robotPosition[1]));
                    break;
                case RobotType.IRB540_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(0, 630, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)this._robotPosition[1]));
                    break;

                case RobotType.IRB5300_12L_804_530:
                    matrix = this.RotateAroundPivot(new Vector3(804.0f, 490.5f, 0), new Vector3(0, 1, 0), MathHelper.ToRadians(-(float)this._robotPosition[1]));
                    break;

                case RobotType.IRB5400_12_1200_1620:
                case RobotType.IRB5400_13_1200_1620:
                case RobotType.IRB5400_14_1200_1620:
                case RobotType.IRB5400_22_1200_1620:
                case RobotType.IRB5400_23_1200_1620:
                case RobotType.IRB5400_24_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(300f, 660f, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)this._robotPosition[1]));
                    break;

                case RobotType.IRB5500_ProArm_A_1300_1720:
                case RobotType.IRB5500_ProArm_B_1300_1720:
                case RobotType.IRB5500_35A_1300_1720:
                case RobotType.IRB5500_35B_1300_1720:
                    // The IRB5500 pivot is offset along Z by 340, unlike the other types, whose
                    // joint 2 pivots lie at Z 0.
                    matrix = this.RotateAroundPivot(new Vector3(0, 340.0f, 340.0f), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)this._robotPosition[1]));
                    break;

                case RobotType.None:

                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Transformations the link3.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLink3()
        {
            Matrix matrix = Matrix.Identity;

            // The two IRB52 lengths differ only in the pivot height, 961.5 versus 1186.5, and the
            // later wrist pivots repeat those heights.
            switch (this._robotType)
            {
                case RobotType.IRB52_12_475_1005:
                    matrix = this.RotateAroundPivot(new Vector3(150.0f, 961.5f, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)this._robotPosition[2]));
                    break;

                case RobotType.IRB52_12_700_1005:
                    matrix = this.RotateAroundPivot(new Vector3(150.0f, 1186.5f, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)this._robotPosition[2]));
                    break;

                case RobotType.IRB580_12_1000_1220:
                case RobotType.IRB580_12_1000_1620:
                    // For these types the joint 3 angle is the negated difference of positions 2
                    // and 1. For example, position 1 at 10 and position 2 at 30 give -20 degrees.
                    matrix = this.RotateAroundPivot(new Vector3(0, 1630.0f, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)(this._robotPosition[2] - this._robotPosition[1])));
                    break;
                case RobotType.IRB540_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(0, 1630.0f, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)(this._robotPosition[2] - this._robotPosition[1])));
                    break;
                case RobotType.IRB5300_12L_804_530:
                    // This type moves along Y by position 2 and does not convert it to radians.
                    matrix = Matrix.CreateTranslation(0.0f, (float)this._robotPosition[2], 0.0f);
                    break;

                case RobotType.IRB5400_12_1200_1620:
                case RobotType.IRB5400_13_1200_1620:
                case RobotType.IRB5400_14_1200_1620:
                case RobotType.IRB5400_22_1200_1620:
                case RobotType.IRB5400_23_1200_1620:
                case RobotType.IRB5400_24_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(300, 1860, 0), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)(this._robotPosition[2] - this._robotPosition[1])));
                    break;

                case RobotType.IRB5500_ProArm_A_1300_1720:
                case RobotType.IRB5500_ProArm_B_1300_1720:
                case RobotType.IRB5500_35A_1300_1720:
                case RobotType.IRB5500_35B_1300_1720:
                    // IRB5500 types use position 2 alone, negated, without subtracting position 1.
                    matrix = this.RotateAroundPivot(new Vector3(0, 1640.0f, 340.0f), new Vector3(0, 0, 1), MathHelper.ToRadians(-(float)this._robotPosition[2]));
                    break;
                case RobotType.None:
                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Transformations the link4.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLink4()
        {
            Matrix matrix = Matrix.Identity;

            // Joint 4 rotates about X by position 3 at a pivot per type. IRB540_12_1000_1620 and
            // IRB5300_12L_804_530 are not listed, so they get Identity.
            switch (this._robotType)
            {
                case RobotType.IRB52_12_475_1005:
                    matrix = this.RotateAroundPivot(new Vector3(150.0f, 961.5f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[3]));
                    break;
                case RobotType.IRB52_12_700_1005:
                    matrix = this.RotateAroundPivot(new Vector3(150.0f, 1186.5f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[3]));
                    break;
                case RobotType.IRB580_12_1000_1220:
                    matrix = this.RotateAroundPivot(new Vector3(923.197f, 1800.5f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[3]));
                    break;
                case RobotType.IRB580_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1323.197f, 1800.5f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[3]));
                    break;
                case RobotType.IRB5400_12_1200_1620:
                case RobotType.IRB5400_13_1200_1620:
                case RobotType.IRB5400_14_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1623.197f, 2046f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[3]));
                    break;
                case RobotType.IRB5400_22_1200_1620:
                case RobotType.IRB5400_23_1200_1620:
                case RobotType.IRB5400_24_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1623.197f, 2073f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[3]));
                    break;
                case RobotType.IRB5500_ProArm_A_1300_1720:
                case RobotType.IRB5500_ProArm_B_1300_1720:
                case RobotType.IRB5500_35A_1300_1720:
                case RobotType.IRB5500_35B_1300_1720:
                    // Variants A add -90 degrees and variants B add +90 degrees. For example,
                    // position 3 at 30 on IRB5500_35A_1300_1720 gives -60 degrees.
                    float phase = this._robotType == RobotType.IRB5500_35A_1300_1720 || this._robotType == RobotType.IRB5500_ProArm_A_1300_1720 ? -90.0f : 90.0f;
                    matrix = this.RotateAroundPivot(new Vector3(1423.197f, 1640f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[3] + phase));
                    break;
                case RobotType.None:

                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Transformations the link5a.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLink5a()
        {
            Matrix matrix = Matrix.Identity;

            // Joint 5a uses the un-negated position 4. IRB540_12_1000_1620 and IRB5300_12L_804_530
            // fall through to Identity.
            switch (this._robotType)
            {
                case RobotType.IRB52_12_475_1005:
                    matrix = this.RotateAroundPivot(new Vector3(750.0f, 961.5f, 0), new Vector3(0, 0, 1), MathHelper.ToRadians((float)this._robotPosition[4]));
                    break;
                case RobotType.IRB52_12_700_1005:
                    matrix = this.RotateAroundPivot(new Vector3(750.0f, 1186.5f, 0), new Vector3(0, 0, 1), MathHelper.ToRadians((float)this._robotPosition[4]));
                    break;
                case RobotType.IRB580_12_1000_1220:
                    // The axis (cos -35°, sin -35°, 0) is about (0.819, -0.574, 0): a unit vector
                    // in the XY plane, 35 degrees below X.
                    matrix = this.RotateAroundPivot(new Vector3(1008.297f, 1800.5f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(-35.0f)), (float)Math.Sin(MathHelper.ToRadians(-35.0f)), 0), MathHelper.ToRadians((float)this._robotPosition[4]));
                    break;
                case RobotType.IRB580_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1408.297f, 1800.5f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(-35.0f)), (float)Math.Sin(MathHelper.ToRadians(-35.0f)), 0), MathHelper.ToRadians((float)this._robotPosition[4]));
                    break;
                case RobotType.IRB5400_12_1200_1620:
                case RobotType.IRB5400_13_1200_1620:
                case RobotType.IRB5400_14_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1708.297f, 2046f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(-35.0f)), (float)Math.Sin(MathHelper.ToRadians(-35.0f)), 0), MathHelper.ToRadians((float)this._robotPosition[4]));
                    break;
                case RobotType.IRB5400_22_1200_1620:
                case RobotType.IRB5400_23_1200_1620:
                case RobotType.IRB5400_24_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1708.297f, 2073f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(-35.0f)), (float)Math.Sin(MathHelper.ToRadians(-35.0f)), 0), MathHelper.ToRadians((float)this._robotPosition[4]));
                    break;
                case RobotType.IRB5500_ProArm_A_1300_1720:
                case RobotType.IRB5500_ProArm_B_1300_1720:
                case RobotType.IRB5500_35A_1300_1720:
                case RobotType.IRB5500_35B_1300_1720:
                    matrix = this.RotateAroundPivot(new Vector3(1508.297f, 1640f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(-35.0f)), (float)Math.Sin(MathHelper.ToRadians(-35.0f)), 0), MathHelper.ToRadians((float)this._robotPosition[4]));
                    break;

                case RobotType.None:

                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Transformations the link5b.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLink5b()
        {
            Matrix matrix = Matrix.Identity;

            // Joint 5b turns about (cos 35°, sin 35°, 0), about (0.819, 0.574, 0), by the negated
            // position 4. Both wrist matrices are therefore driven by the same joint value, in
            // opposite senses.
            switch (this._robotType)
            {
                case RobotType.IRB580_12_1000_1220:
                    matrix = this.RotateAroundPivot(new Vector3(1138.3f, 1800.5f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(35.0f)), (float)Math.Sin(MathHelper.ToRadians(35.0f)), 0), MathHelper.ToRadians(-(float)this._robotPosition[4]));
                    break;
                case RobotType.IRB580_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1538.3f, 1800.5f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(35.0f)), (float)Math.Sin(MathHelper.ToRadians(35.0f)), 0), MathHelper.ToRadians(-(float)this._robotPosition[4]));
                    break;
                case RobotType.IRB5400_12_1200_1620:
                case RobotType.IRB5400_13_1200_1620:
                case RobotType.IRB5400_14_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1838.3f, 2046f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(35.0f)), (float)Math.Sin(MathHelper.ToRadians(35.0f)), 0), MathHelper.ToRadians(-(float)this._robotPosition[4]));
                    break;
                case RobotType.IRB5400_22_1200_1620:
                case RobotType.IRB5400_23_1200_1620:
                case RobotType.IRB5400_24_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1838.3f, 2073f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(35.0f)), (float)Math.Sin(MathHelper.ToRadians(35.0f)), 0), MathHelper.ToRadians(-(float)this._robotPosition[4]));
                    break;
                case RobotType.IRB5500_ProArm_A_1300_1720:
                case RobotType.IRB5500_ProArm_B_1300_1720:
                case RobotType.IRB5500_35A_1300_1720:
                case RobotType.IRB5500_35B_1300_1720:
                    matrix = this.RotateAroundPivot(new Vector3(1638.3f, 1640f, 0), new Vector3((float)Math.Cos(MathHelper.ToRadians(35.0f)), (float)Math.Sin(MathHelper.ToRadians(35.0f)), 0), MathHelper.ToRadians(-(float)this._robotPosition[4]));
                    break;

                // The IRB52 types and None return Identity here, and IRB540_12_1000_1620 and
                // IRB5300_12L_804_530 reach Identity through no case at all.
                case RobotType.IRB52_12_475_1005:

                    break;
                case RobotType.IRB52_12_700_1005:

                    break;
                case RobotType.None:

                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Transformations the link6.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLink6()
        {
            Matrix matrix = Matrix.Identity;

            // Joint 6 rotates about X by position 5. IRB5300_12L_804_530 is not listed and gets
            // Identity, while IRB540_12_1000_1620 is listed here even though its joints 4 and 5
            // are Identity.
            switch (this._robotType)
            {
                case RobotType.IRB52_12_475_1005:
                    matrix = this.RotateAroundPivot(new Vector3(815.0f, 961.5f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[5]));
                    break;
                case RobotType.IRB52_12_700_1005:
                    matrix = this.RotateAroundPivot(new Vector3(815.0f, 1186.5f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[5]));
                    break;
                case RobotType.IRB580_12_1000_1220:
                    matrix = this.RotateAroundPivot(new Vector3(1138.3f, 1800.5f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[5]));
                    break;
                case RobotType.IRB580_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1538.3f, 1800.5f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[5]));
                    break;
                case RobotType.IRB540_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1538.3f, 1792.0f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[5]));
                    break;
                case RobotType.IRB5400_12_1200_1620:
                case RobotType.IRB5400_13_1200_1620:
                case RobotType.IRB5400_14_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1838.3f, 2046f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[5]));
                    break;
                case RobotType.IRB5400_22_1200_1620:
                case RobotType.IRB5400_23_1200_1620:
                case RobotType.IRB5400_24_1200_1620:
                    matrix = this.RotateAroundPivot(new Vector3(1838.3f, 2073f, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[5]));
                    break;
                case RobotType.IRB5500_ProArm_A_1300_1720:
                case RobotType.IRB5500_ProArm_B_1300_1720:
                case RobotType.IRB5500_35A_1300_1720:
                case RobotType.IRB5500_35B_1300_1720:
                    matrix = this.RotateAroundPivot(new Vector3(1638.3f, 1640, 0), new Vector3(1, 0, 0), MathHelper.ToRadians((float)this._robotPosition[5]));
                    break;

                case RobotType.None:

                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Transformations the linkD1.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLinkD1()
        {
            Matrix matrix = Matrix.Identity;

            switch (this._robotType)
            {
                case RobotType.IRB580_12_1000_1220:
                case RobotType.IRB580_12_1000_1620:
                    // The angle is position 2 minus position 1, not negated, the opposite sign to
                    // Link3 for these types. For example, 10 and 30 give +20 degrees.
                    matrix = this.RotateAroundPivot(new Vector3(-172f, 630, 0), new Vector3(0, 0, 1), MathHelper.ToRadians((float)(this._robotPosition[2] - this._robotPosition[1])));
                    break;
                case RobotType.IRB540_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(-172f, 630, 0), new Vector3(0, 0, 1), MathHelper.ToRadians((float)(this._robotPosition[2] - this._robotPosition[1])));
                    break;
                // Every other type returns Identity, so LinkD1 stays in its stored pose apart from
                // joint 1.
                case RobotType.IRB52_12_475_1005:
                    break;
                case RobotType.IRB52_12_700_1005:
                    break;
                case RobotType.IRB5300_12L_804_530:
                    break;
                case RobotType.IRB5400_12_1200_1620:
                    break;
                case RobotType.IRB5400_13_1200_1620:
                    break;
                case RobotType.IRB5400_14_1200_1620:
                    break;
                case RobotType.IRB5400_22_1200_1620:
                    break;
                case RobotType.IRB5400_23_1200_1620:
                    break;
                case RobotType.IRB5400_24_1200_1620:
                    break;
                case RobotType.IRB5500_ProArm_A_1300_1720:
                    break;
                case RobotType.IRB5500_ProArm_B_1300_1720:
                    break;
                case RobotType.IRB5500_35A_1300_1720:
                    break;
                case RobotType.IRB5500_35B_1300_1720:
                    break;

                case RobotType.None:

                    break;
            }

            return matrix;
        }

        /// <summary>
        /// Transformations the linkD2.
        /// </summary>
        /// <returns>Returns a Matrix</returns>
        private Matrix TransformationLinkD2()
        {
            Matrix matrix = Matrix.Identity;

            switch (this._robotType)
            {
                case RobotType.IRB580_12_1000_1220:
                case RobotType.IRB580_12_1000_1620:
                    // LinkD2 turns by the negated position 2 about the same pivot that Link2 uses
                    // for these types, (0, 630, 0).
                    matrix = this.RotateAroundPivot(new Vector3(0, 630, 0), new Vector3(0, 0, 1), MathHelper.ToRadians((float)-this._robotPosition[2]));
                    break;
                case RobotType.IRB540_12_1000_1620:
                    matrix = this.RotateAroundPivot(new Vector3(0, 630, 0), new Vector3(0, 0, 1), MathHelper.ToRadians((float)-this._robotPosition[2]));
                    break;
                // Every other type returns Identity.
                case RobotType.IRB52_12_475_1005:
                    break;
                case RobotType.IRB52_12_700_1005:
                    break;
                case RobotType.IRB5300_12L_804_530:
                    break;
                case RobotType.IRB5400_12_1200_1620:
                    break;
                case RobotType.IRB5400_13_1200_1620:
                    break;
                case RobotType.IRB5400_14_1200_1620:
                    break;
                case RobotType.IRB5400_22_1200_1620:
                    break;
                case RobotType.IRB5400_23_1200_1620:
                    break;
                case RobotType.IRB5400_24_1200_1620:
                    break;
                case RobotType.IRB5500_ProArm_A_1300_1720:
                    break;
                case RobotType.IRB5500_ProArm_B_1300_1720:
                    break;
                case RobotType.IRB5500_35A_1300_1720:
                    break;
                case RobotType.IRB5500_35B_1300_1720:
                    break;
                case RobotType.None:
                    break;
            }

            return matrix;
        }

        #region Tool Attachment Point

        /// <summary>
        /// Transformations the tool attachment point.
        /// </summary>
        /// <returns> Returns a Matrix</returns>
        private Matrix TransformationToolAttachmentPoint()
        {
            Matrix matrix = Matrix.Identity;

            // This is a fixed offset that reads no joint value. For example, IRB580_12_1000_1620
            // places the point at X 1620 and Y 1800.5. IRB5300_12L_804_530 is not listed and gets
            // Identity.
            switch (this._robotType)
            {
                case RobotType.IRB52_12_475_1005:
                    matrix = Matrix.CreateTranslation(new Vector3(815.0f, 961.5f, 0));
                    break;

                case RobotType.IRB52_12_700_1005:
                    matrix = Matrix.CreateTranslation(new Vector3(815.0f, 1186.5f, 0));
                    break;

                case RobotType.IRB580_12_1000_1220:
                    matrix = Matrix.CreateTranslation(new Vector3(1220.0f, 1800.5f, 0));
                    break;

                case RobotType.IRB580_12_1000_1620:
                    matrix = Matrix.CreateTranslation(new Vector3(1620.0f, 1800.5f, 0));
                    break;

                case RobotType.IRB540_12_1000_1620:
                    matrix = Matrix.CreateTranslation(new Vector3(1620.0f, 1792.0f, 0));
                    break;

                case RobotType.IRB5400_12_1200_1620:
                case RobotType.IRB5400_13_1200_1620:
                case RobotType.IRB5400_14_1200_1620:
                    matrix = Matrix.CreateTranslation(new Vector3(1920.0f, 2046f, 0));
                    break;

                case RobotType.IRB5400_22_1200_1620:
                case RobotType.IRB5400_23_1200_1620:
                case RobotType.IRB5400_24_1200_1620:
                    matrix = Matrix.CreateTranslation(new Vector3(1920.0f, 2073f, 0));
                    break;

                case RobotType.IRB5500_ProArm_A_1300_1720:
                case RobotType.IRB5500_ProArm_B_1300_1720:
                case RobotType.IRB5500_35A_1300_1720:
                case RobotType.IRB5500_35B_1300_1720:
                    matrix = Matrix.CreateTranslation(new Vector3(1720.0f, 1640.0f, 0));
                    break;

                case RobotType.None:

                    break;
            }

            return matrix;
        }

        #endregion

        #endregion

        #region Enums

        /// <summary>
        /// Enum RobotType with all RobotTypes
        /// </summary>
        public enum RobotType
        {
            /// <summary>
            /// The IRB52_12_475_1005
            /// </summary>
            IRB52_12_475_1005 = 0,

            /// <summary>
            /// The IRB52_12_700_1005
            /// </summary>
            IRB52_12_700_1005 = 1,

            /// <summary>
            /// The IRB580_12_1000_1220
            /// </summary>
            IRB580_12_1000_1220 = 2,

            /// <summary>
            /// The IRB580_12_1000_1620
            /// </summary>
            IRB580_12_1000_1620 = 3,

            /// <summary>
            /// The IRB540_12_1000_1620
            /// </summary>
            IRB540_12_1000_1620 = 4,

            /// <summary>
            /// The IRB5300_12L_804_530
            /// </summary>
            IRB5300_12L_804_530 = 5,

            /// <summary>
            /// The IRB5400_12_1200_1620
            /// </summary>
            IRB5400_12_1200_1620 = 6,

            /// <summary>
            /// The IRB5400_13_1200_1620
            /// </summary>
            IRB5400_13_1200_1620 = 7,

            /// <summary>
            /// The IRB5400_14_1200_1620
            /// </summary>
            IRB5400_14_1200_1620 = 8,

            /// <summary>
            /// The IRB5400_22_1200_1620
            /// </summary>
            IRB5400_22_1200_1620 = 9,

            /// <summary>
            /// The IRB5400_23_1200_1620
            /// </summary>
            IRB5400_23_1200_1620 = 10,

            /// <summary>
            /// The IRB5400_24_1200_1620
            /// </summary>
            IRB5400_24_1200_1620 = 11,

            /// <summary>
            /// The IRB5500_ProArm_A_1300_1720
            /// </summary>
            IRB5500_ProArm_A_1300_1720 = 12,

            /// <summary>
            /// The IRB5500_ProArm_B_1300_1720
            /// </summary>
            IRB5500_ProArm_B_1300_1720 = 13,

            /// <summary>
            /// The IRB5500_35A_1300_1720
            /// </summary>
            IRB5500_35A_1300_1720 = 14,

            /// <summary>
            /// The IRB5500_35B_1300_1720
            /// </summary>
            IRB5500_35B_1300_1720 = 15,

            /// <summary>
            /// The none
            /// </summary>
            None = 16
        }

        #endregion

        /// <summary>
        /// Sets the base frame.
        /// </summary>
        /// <param name="baseframe">The baseframe.</param>
        /// <param name="ignoreTranslation">if set to <c>true</c> [ignore translation].</param>
        public void SetBaseFrame(Transformation baseframe, bool ignoreTranslation)
        {
            // A null base frame leaves the current base frame, default or earlier, unchanged.
            if (null != baseframe)
            {
                // The Orient fields go into the quaternion in X, Y, Z, W order.
                Quaternion quaternionBaseframe = new Quaternion((float)baseframe.OrientX, (float)baseframe.OrientY, (float)baseframe.OrientZ, (float)baseframe.OrientW);
                // The Euler angles are only computed for the debug log below.
                Vector3 eulerAngles = Calculations.QuaternionToEulerZYX(quaternionBaseframe);

                // Positions are multiplied by 1000 and divided by ScaleFactor, the same division
                // Draw applies to the mapping offsets before scaleMatrix multiplies it back. For
                // example, PosX 0.5 with ScaleFactor 2 gives 250.
                Vector3 translation = new Vector3(
                    (float)baseframe.PosX * 1000.0f / this._modelData.MappingData.ScaleFactor,
                    (float)baseframe.PosY * 1000.0f / this._modelData.MappingData.ScaleFactor,
                    (float)baseframe.PosZ * 1000.0f / this._modelData.MappingData.ScaleFactor);

                // This replaces the whole base frame, including the default 90 degree Z turn set
                // by the constructor.
                this._baseframe = Matrix.CreateFromQuaternion(quaternionBaseframe);
                if (!ignoreTranslation)
                {
                    // Multiplying on the right makes the shift act after the rotation, so the
                    // shift is not itself rotated. With ignoreTranslation set, the base frame
                    // holds rotation only.
                    this._baseframe *= Matrix.CreateTranslation(translation);
                }

                // The log records the scaled translation and the Euler angles, not the raw input
                // values.
                Logger.Internal.LogDebugMessage(this.Name, "BaseFrame: Pos = {0}, Rot = {1}", translation, eulerAngles);
            }
        }

        #endregion
    }
}
