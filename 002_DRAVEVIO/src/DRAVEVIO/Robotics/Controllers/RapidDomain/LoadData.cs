/*
 * Describes a load as a mass, a centre of gravity position, an orientation and three inertia
 * values. It converts this load between text, DataParser's node tree and the controller's type
 * description. Fill2(string) parses the text, and Fill2(DataNode) reads six children in a fixed
 * order: mass, Cog through Pos.Fill2, Aom through Orient.Fill2, then ix, iy and iz. All results go
 * into locals and are stored only after every child has been read. ToString and ToStructure write
 * the parts back in that same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	[Serializable]
	public struct LoadData : IRapidData
	{
		private float _mass;
		public Pos Cog;        // Center of Gravity
        public Orient Aom;
        private float _ix;     // Moment of inertia
        private float _iy;     // Moment of inertia
        private float _iz;     // Moment of inertia

        /// <summary>
        /// Sets Cog and Aom from their own Empty members instead of leaving them as default
        /// structs. A new value is built on each get, and TryParse returns it on failure.
        /// </summary>
        public static LoadData Empty
        {
            get
            {
                LoadData l = new LoadData();
                l._mass = 0;
                l._ix = 0;
                l._iy = 0;
                l._iz = 0;
                l.Aom = Orient.Empty;
                l.Cog = Pos.Empty;

                return l;
            }
        }

        public float Mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        public float Ix
        {
            get { return _ix; }
            set { _ix = value; }
        }

        public float Iy
        {
            get { return _iy; }
            set { _iy = value; }
        }

        public float Iz
        {
            get { return _iz; }
            set { _iz = value; }
        }

        public static RapidDataType GetDataType(Controller controller)
        {
            return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/loaddata"));
        }

        /// <summary>
        /// Starts from a default struct and fills it through Fill2(string), so bad text ends in
        /// RapidDataFormatException or an exception rethrown unchanged.
        /// </summary>
        public static LoadData Parse(string value)
        {
            LoadData ld = new LoadData();

            ld.Fill2(value);

            return ld;
        }

        /// <summary>
        /// Catches any exception, so result is Empty whenever the return value is false.
        /// </summary>
        public static bool TryParse(string value, out LoadData result)
        {
            try
            {
                result = LoadData.Parse(value);

                return true;
            }
            catch
            {
                result = LoadData.Empty;

                return false;
            }
        }

        /// <summary>
        /// Writes mass, Cog, Aom, ix, iy and iz in that order. Nested parts use their own ToString,
        /// and scalars use invariant culture.
        /// </summary>
        public override string ToString()
        {
            return TextHelper.CreateValues(
                    _mass.ToString(CultureInfo.InvariantCulture),
                    Cog.ToString(),
                    Aom.ToString(),
                    _ix.ToString(CultureInfo.InvariantCulture),
                    _iy.ToString(CultureInfo.InvariantCulture),
                    _iz.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Forwards to the obsolete Fill(string), so errors come out unwrapped.
        /// </summary>
        [Obsolete("Use FillFromString2 instead.")]
        public void FillFromString(string newValue)
		{
			this.Fill(newValue);
		}

		[Obsolete("Use Fill2(DataNode) instead.")]
		public void Fill(DataNode root)
		{
			float jMass;

			Pos jCog = new Pos();

			Orient jAom= new Orient();

			float jIx, jIy, jIz;

			CultureInfo culture = CultureInfo.InvariantCulture;

			jMass = float.Parse(root.Children[0].Value, culture);

			jCog.Fill(root.Children[1]);

			jAom.Fill(root.Children[2]);

			jIx = float.Parse(root.Children[3].Value, culture);
			jIy = float.Parse(root.Children[4].Value, culture);
			jIz = float.Parse(root.Children[5].Value, culture);

			this._mass = jMass;
			this.Cog = jCog;
			this.Aom = jAom;
			this._ix = jIx;
			this._iy = jIy;
			this._iz = jIz;
		}

        [Obsolete("Use Fill2(string) instead.")]
        public void Fill(string value)
        {
            DataParser dataParser = new DataParser(value);

            this.Fill(dataParser.Parse());
        }

        public void FillFromString2(string newValue)
        {
            Fill2(newValue);
        }

        public void Fill2(DataNode root)
        {
            try
            {
                // More than six children is rejected here; fewer children fail on the missing
                // index, and that error is wrapped below.
                if (root.Children.Count > 6)
                    throw new RapidDataFormatException("String was not recognized as a valid LoadData");

                float jMass;

                Pos jCog = new Pos();

                Orient jAom = new Orient();

                float jIx, jIy, jIz;

                CultureInfo culture = CultureInfo.InvariantCulture;

                // Child 0 must be a leaf holding the mass; children 1 and 2 are composite nodes
                // that Pos and Orient read.
                jMass = float.Parse(root.Children[0].Value, culture);

                jCog.Fill2(root.Children[1]);

                jAom.Fill2(root.Children[2]);

                jIx = float.Parse(root.Children[3].Value, culture);
                jIy = float.Parse(root.Children[4].Value, culture);
                jIz = float.Parse(root.Children[5].Value, culture);

                // Stored only after all six children parse, so a failure anywhere above leaves
                // this value as it was.
                this._mass = jMass;
                this.Cog = jCog;
                this.Aom = jAom;
                this._ix = jIx;
                this._iy = jIy;
                this._iz = jIz;
            }
            catch (FormatException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid LoadData", e.InnerException);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid LoadData", e.InnerException);
            }
            catch (RapidDataFormatException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid LoadData", e.InnerException);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Wraps four exception types from DataParser or the node overload; a
        /// RapidDataFormatException from Fill2(DataNode) is rethrown unchanged.
        /// </summary>
        public void Fill2(string value)
        {
            try
            {
                DataParser dataParser = new DataParser(value);

                this.Fill2(dataParser.Parse());
            }
            catch (Exception e)
            {
                if (e is FormatException || e is NullReferenceException || e is ArgumentNullException || e is ArgumentOutOfRangeException)
                    throw new RapidDataFormatException("String was not recognized as a valid LoadData", e.InnerException);
                throw;
            }
        }

        /// <summary>
        /// Mass and inertia become leaf nodes formatted with invariant culture. Cog and Aom add
        /// their own subtrees between them, which gives the six-child shape that Fill2(DataNode)
        /// reads.
        /// </summary>
        public DataNode ToStructure()
        {
            CultureInfo culture = CultureInfo.InvariantCulture;

            DataNode root = new DataNode(new List<DataNode>(6));

            root.Children.Add(new DataNode(this._mass.ToString(culture)));

            root.Children.Add(this.Cog.ToStructure());
            root.Children.Add(this.Aom.ToStructure());

            root.Children.Add(new DataNode(this._ix.ToString(culture)));
            root.Children.Add(new DataNode(this._iy.ToString(culture)));
            root.Children.Add(new DataNode(this._iz.ToString(culture)));

            return root;
        }
    }
}
