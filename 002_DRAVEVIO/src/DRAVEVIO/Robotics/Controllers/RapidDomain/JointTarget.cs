/*
 * Pairs a robot joint set with an external axis set and moves the pair between text, DataParser's
 * node tree and the controller's type description. Fill2(string) parses the text and passes the
 * root to Fill2(DataNode). That method hands child 0 to RobJoint.Fill2 and child 1 to
 * ExtJoint.Fill2, and stores the two parts only after both succeed. ToString and ToStructure emit
 * the two parts in the same order. The obsolete Fill overloads follow the same path through the
 * nested obsolete Fill methods, without a count check or error wrapping.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	[Serializable]
	public struct JointTarget : IRapidData
	{
		public RobJoint RobAx;        // Represents the robot joint positions
        public ExtJoint ExtAx;        // Represents the external axes joint positions

        /// <summary>
        /// Stores both parts as given; the constructor is internal, so outside code builds values
        /// through Empty, Parse or the public fields.
        /// </summary>
        internal JointTarget(RobJoint robot, ExtJoint external)
        {
            RobAx = robot;
            ExtAx = external;
        }

        /// <summary>
        /// Combines each part's own Empty, so a failed TryParse leaves both parts at their empty
        /// values.
        /// </summary>
        public static JointTarget Empty
        {
            get
            {
                return new JointTarget(RobJoint.Empty, ExtJoint.Empty);
            }
        }

        public static RapidDataType GetDataType(Controller controller)
        {
            return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/jointtarget"));
        }

        public static JointTarget Parse(string value)
        {
            JointTarget j = new JointTarget();

            j.Fill2(value);

            return j;
        }

        /// <summary>
        /// Any exception yields false with Empty, so callers cannot tell a format error from other
        /// failures.
        /// </summary>
        public static bool TryParse(string value, out JointTarget result)
        {
            try
            {
                result = JointTarget.Parse(value);

                return true;
            }
            catch
            {
                result = JointTarget.Empty;

                return false;
            }
        }

        /// <summary>
        /// Puts the robot part first and the external part second, matching the child order that
        /// Fill2 reads.
        /// </summary>
        public override string ToString()
        {
            return TextHelper.CreateValues(RobAx.ToString(), ExtAx.ToString());
        }

        [Obsolete("Use FillFromString2 instead.")]
        public void FillFromString(string newValue)
		{
			this.Fill(newValue);
		}

		[Obsolete("Use Fill2(DataNode) instead.")]
		public void Fill(DataNode root)
		{
			RobJoint jRobAx = new RobJoint();
			jRobAx.Fill(root.Children[0]);

			ExtJoint jExtAx = new ExtJoint();
			jExtAx.Fill(root.Children[1]);

			this.RobAx = jRobAx;
			this.ExtAx = jExtAx;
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
                // More than two children is rejected here; fewer children fail at the missing
                // index, and that error is wrapped below.
                if (root.Children.Count > 2)
                    throw new RapidDataFormatException("String was not recognized as a valid JointTarget");

                RobJoint jRobAx = new RobJoint();
                jRobAx.Fill2(root.Children[0]);

                ExtJoint jExtAx = new ExtJoint();
                jExtAx.Fill2(root.Children[1]);

                // Both parts are parsed into locals first, so a failure in either part leaves this
                // value untouched.
                this.RobAx = jRobAx;
                this.ExtAx = jExtAx;
            }
            catch (FormatException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid JointTarget", e.InnerException);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid JointTarget", e.InnerException);
            }
            catch (RapidDataFormatException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid JointTarget", e.InnerException);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same filter as the node overload's callers expect: four exception types become
        /// RapidDataFormatException, and an existing RapidDataFormatException passes through
        /// unchanged.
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
                    throw new RapidDataFormatException("String was not recognized as a valid JointTarget", e.InnerException);
                throw;
            }
        }

        /// <summary>
        /// Builds two children, each the nested part's own structure, which mirrors what
        /// Fill2(DataNode) reads.
        /// </summary>
        public DataNode ToStructure()
        {
            DataNode root = new DataNode(new List<DataNode>(2));

            root.Children.Add(this.RobAx.ToStructure());
            root.Children.Add(this.ExtAx.ToStructure());

            return root;
        }
    }
}
