/*
 * Draws the zone of one move instruction as a shaded sphere around its robot target, with a radius
 * taken from the zone's pzone_tcp value. The constructor looks up the instruction's Zone argument
 * first in the standard zone definitions from RapidFacade, then among the variables of the
 * document's first module, and turns the fields it finds into Symbol entries. If neither lookup
 * succeeds, the zone is marked SymbolNotFound and drawn opaque yellow. CornerPathFailure compares
 * this zone with its neighbours in a caller-supplied ordered list and flags zones that reach past
 * halfway to a neighbouring target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class ZoneData : DrawableComponent
    {
        string _name;
        private List<Symbol> _symbols;
        private Instruction _instruction;
        private RobTarget _robTarget;
        private Model _model_tcp;
        private ZoneData _zoneDataAfter;
        private ZoneData _zoneDataBefore;
        private bool _cornerPathFailure;
        private float _alpha; 
        private Color _color;

        public ZoneData(IScene scene, Instruction instruction, RobTarget robTarget, Document doc)
            : base(scene)
        {

            _instruction = instruction;
            _robTarget = robTarget;
            _color = Color.LightGoldenrodYellow;
            _alpha = 0.5f;

            // The zone argument's text is the name searched for below.
            InstructionArgument zone = _instruction.GetArgumentName("Zone");
            InstructionArgument toPoint = _instruction.GetArgumentName("ToPoint");
            var list = RapidFacade.GetStandardZoneData();
            var name = zone.Value.Value;
            // Only standard-zone XML elements named "Zone" whose Name attribute matches the zone
            // name case-insensitively are used. The zone's name comes from the element's first
            // attribute, and each child element that has attributes becomes a Symbol.
            foreach (var item in list.Where(x => x.Name.Equals("Zone")).ToArray())
            {
                if (item.HasAttributes && item.GetAttribute("Name").Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var element in item.ChildNodes)
                    {
                        if (item.HasAttributes)
                        {
                            if (item.Attributes.Count > 0)
                            {
                                this.Name = item.Attributes[0].Value;
                            }

                            if (item.HasChildNodes)
                            {
                                this._symbols = new List<Symbol>();
                                foreach (XmlElement child in item.ChildNodes)
                                {
                                    if (child.HasAttributes)
                                    {
                                        _symbols.Add(new Symbol(child));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Name is still empty only when no standard zone matched, so this falls back to a
            // zonedata variable with that name in the first module.
            if (string.IsNullOrEmpty(this.Name))
            {
                Variable var = (from x in doc.Modules.First().Variables where x.Name.Equals(name, StringComparison.OrdinalIgnoreCase) select x).FirstOrDefault();
                this.Name = name;
                if (var != null && var.Value != null && var.Value.Children != null)
                {
                    DataType dataType = null;
                    doc.Rapid.DataTypes.TryGetValue("zonedata", out dataType);

                    this._symbols = new List<Symbol>();
                    for (int i = 0; i < var.Value.Children.Count; i++)
                    {
                        // Pairs value child i with the i-th name the zonedata type gives and with
                        // the DataType it returns for that name.
                        this._symbols.Add(new Symbol(dataType[i], dataType[dataType[i]], var.Value.Children[i]));
                    }
                    return;
                }
                // Neither source defined the zone, so it is flagged and drawn solid yellow to
                // stand out.
                this.SymbolNotFound = true;
                this._color = Color.Yellow;
                this._alpha = 1f;
            }
        }

        /// <summary>
        /// Loaded through the scene's content manager on first use and reused afterwards.
        /// </summary>
        private Model Model_tcp
        {
            get
            {
                if (this._model_tcp == null)
                {
                    this._model_tcp = this.Scene.ContentManager.Load<Model>("SphereHighPoly");
                }
                return this._model_tcp;
            }
        }
        
        internal string Name
        { 
            get{ return _name;}
            set { _name = value; }
        }

        internal bool SymbolNotFound { get; private set; }
        
        internal bool FinePoint
        {
            get 
            { 
                if( _symbols != null)
                {
                    // Takes the first symbol named "finep", case-insensitively. If there is none,
                    // FirstOrDefault yields false.
                    return (from x in _symbols where x.Name.Equals("finep", StringComparison.OrdinalIgnoreCase) select (bool)x.Value).FirstOrDefault();
                }
                return false;
            }
        }

        /// <summary>
        /// The zone radius. It falls back to 50 when there are no symbols, when no symbol is named
        /// pzone_tcp, or when its text did not parse and the value stayed null.
        /// </summary>
        private float pzone_tcp
        {
            get
            {
                if ( _symbols != null)
                {
                    Symbol pzone_tcp = (from x in _symbols where x.Name.Equals("pzone_tcp", StringComparison.OrdinalIgnoreCase) select x).FirstOrDefault();
                    if (pzone_tcp != null && pzone_tcp.Value != null)
                    {
                        return (float)pzone_tcp.Value;
                    }
                }
                return 50f;
            }
        }
        private class Symbol   
        {
            /// <summary>
            /// Only "bool" and "num" are accepted; any other type throws. A value that fails to
            /// parse leaves Value null rather than throwing.
            /// </summary>
            public Symbol(string name, DataType dataType, RapidValue rapidValue)
            {
                Name = name;
                Type = dataType.Name;
                if (Type.Equals("bool", StringComparison.OrdinalIgnoreCase))
                {
                    bool b = false;
                    if (Boolean.TryParse(rapidValue.Value, out b)) { Value = b; return; }
                }
                else if (Type.Equals("num", StringComparison.OrdinalIgnoreCase))
                {
                    float r;
                    // Parses with the invariant culture, so a decimal point is read the same way
                    // on every system locale.
                    if (float.TryParse(rapidValue.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r)) { Value = r; return; }
                }
                else { throw new Exception(String.Format("Type Missmach! {0}", Type)); }
            }

            /// <summary>
            /// Expects attributes in the order name, type, value. An element with fewer than three
            /// attributes leaves every property null.
            /// </summary>
            public Symbol(System.Xml.XmlElement child)
            {
                if (child.HasAttributes && child.Attributes.Count > 2)
                {
                    Name = child.Attributes[0].Value;
                    Type = child.Attributes[1].Value;

                    if (Type.Equals("bool", StringComparison.OrdinalIgnoreCase))
                    {
                        bool b = false;
                        if (Boolean.TryParse(child.Attributes[2].Value, out b)) { Value = b; return; }
                    }
                    else if (Type.Equals("num", StringComparison.OrdinalIgnoreCase))
                    {
                        float r;
                        if (float.TryParse(child.Attributes[2].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r)) { Value = r; return; }
                    }
                    else { throw new Exception(String.Format("Type Missmach! {0}", child.Attributes[1].Value)); }
                }
            }

            public string Name { get; set; }

            public string Type { get; set; }

            public object Value { get; set; }
        }

        public override Vector3 Position
        {
            get { return this._robTarget.Position; }
            // Setting this moves the shared robot target, not just the zone.
            set { this._robTarget.Position = value; }
        }

        /// <summary>
        /// A sphere centred on the target, with pzone_tcp as its radius.
        /// </summary>
        internal BoundingSphere BoundingSphere
        {
            get
            {
                BoundingSphere sphere = new BoundingSphere();
                sphere.Radius = this.pzone_tcp;
                sphere.Center += this.Position;
                return sphere;
            }
        }

        public override void Draw()
        {
            try
            {
                Matrix matrix = Matrix.Identity;
                // The translation is divided by the radius because the scale is applied last. With
                // an identity scene world, a target at (100, 0, 0) and a radius of 50 is
                // translated to (2, 0, 0), and the final scale by 50 puts it back at (100, 0, 0)
                // while enlarging the mesh 50 times.
                Matrix worldPosition = Matrix.CreateTranslation(this._robTarget.Position.X / this.pzone_tcp, this._robTarget.Position.Y / this.pzone_tcp, this._robTarget.Position.Z / this.pzone_tcp);
                Matrix scale = Matrix.CreateScale(this.pzone_tcp);

                //calcolo proiezione sullo schermo di posone attuale
                Matrix projection = this.Scene.Effect.Projection;
                Matrix view = this.Scene.Effect.View;
                Matrix worldMatrix = Matrix.Identity * matrix * worldPosition * this.Scene.Effect.World * scale;
                foreach (ModelMesh mesh in this.Model_tcp.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {

                        effect.World = worldMatrix;
                        effect.View = view;
                        effect.Projection = projection;
                        effect.EnableDefaultLighting();

                        // The alpha and ambient colour come from the constructor or SetColor; a
                        // missing zone is drawn with alpha 1 in yellow.
                        effect.Alpha = this._alpha;
                        effect.AmbientLightColor = this._color.ToVector3();
                        effect.DirectionalLight0.Enabled = true;
                        effect.PreferPerPixelLighting = true;

                    }
                    mesh.Draw();
                }
                // The label is placed above the target using GetTextVector.
                this.Scene.DrawText(GetTextVector(this.pzone_tcp), Name, Color.Gray);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Lifts the label by half the radius, with a minimum of 5. A radius of 50 gives 25; a
        /// radius of 6 would give 3, so 5 is used.
        /// </summary>
        private Vector3 GetTextVector(float zOffset)
        {
            float offset = zOffset / 2f;
            if(offset < 5)
            { offset = 5.0f; }
            return new Vector3(this._robTarget.Position.X, this._robTarget.Position.Y, this._robTarget.Position.Z + offset);
        }
        /// <summary>
        /// Flags the zone when half the distance to the previous or next zone in the list is
        /// smaller than this zone's radius. For example, neighbours 80 apart give 40, which is
        /// below a radius of 50. The neighbours are found once and cached, and once the flag is set
        /// it stays true on later calls.
        /// </summary>
        internal bool CornerPathFailure(List<ZoneData> zoneDatas)
        {
            if (this._zoneDataBefore == null)
	            this._zoneDataBefore = GetZoneDataBefore(this, zoneDatas);
            if (this._zoneDataAfter == null)
	            this._zoneDataAfter = GetZoneDataAfter(this, zoneDatas);

            float distance_1;
            float distance_2;

            if (this._zoneDataBefore != null)
            {
                distance_1 = Vector3.Subtract(this.Position, this._zoneDataBefore.Position).Length() / 2;
                if (distance_1 < this.pzone_tcp)
                {
                    this._cornerPathFailure = true;
                }
            }
            if (this._zoneDataAfter != null)
            {
                distance_2 = Vector3.Subtract(this.Position, this._zoneDataAfter.Position).Length() / 2;
                if (distance_2 < this.pzone_tcp)
                {
                    this._cornerPathFailure = true;
                }
            }
            return _cornerPathFailure;
        }

        private static ZoneData GetZoneDataAfter(ZoneData reference, List<ZoneData> zoneDatas)
        {
            ZoneData zdAfter;
            int index = zoneDatas.IndexOf(reference);
            // The last zone in the list has no successor, so this returns null.
            if (index + 1 > zoneDatas.Count - 1)
            {
                zdAfter = null;
            }
            else { zdAfter = zoneDatas[index + 1]; }
            return zdAfter;

        }

        private static ZoneData GetZoneDataBefore(ZoneData reference, List<ZoneData> zoneDatas)
        {
            ZoneData zdBefore;
            int index = zoneDatas.IndexOf(reference);
            // The first zone in the list has no predecessor, so this returns null.
            if (index - 1 < 0)
            {
                zdBefore = null;
            }
            else { zdBefore = zoneDatas[index - 1]; }
            return zdBefore;
        }

        /// <summary>
        /// Changes only the colour Draw uses; alpha is left as it is.
        /// </summary>
        internal void SetColor(Color color)
        {
	        this._color = color;
        }
    }
}
