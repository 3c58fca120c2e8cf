/*
 * Defines user move instructions for XML storage. Each instruction has a name and a list of
 * arguments. Each argument carries a name, a type string, a position number and an optional flag
 * as attributes. A definition is either empty for the serializer or filled with two example
 * instructions.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class Argument
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Type { get; set; }

		/// <summary>
		/// The argument's position in the instruction. The examples number them from 1 upward with
		/// no gaps.
		/// </summary>
		[XmlAttribute]
		public int Number { get; set; }

		[XmlAttribute]
		public bool Optional { get; set; }

		public Argument()
		{
		}

		public Argument(string name, string type, int number, bool optional)
		{
			Name = name;
			Type = type;
			Number = number;
			Optional = optional;
		}
	}

	public class Instruction
	{
		[XmlAttribute]
		public string Name { get; set; }

		/// <summary>
		/// XmlElement on a list writes each argument as its own Argument element directly inside
		/// the instruction, with no wrapping list element.
		/// </summary>
		[XmlElement("Argument")]
		public List<Argument> Arguments { get; set; } = new List<Argument>();

		public Instruction()
		{
		}

		public Instruction(string name)
		{
			Name = name;
		}

	}

	public class UserMoveInstructions
	{
		/// <summary>
		/// Uses the same flat layout, so each instruction is an Instruction element directly under
		/// the root.
		/// </summary>
		[XmlElement("Instruction")]
		public List<Instruction> Instructions { get; set; } = new List<Instruction>();

		public UserMoveInstructions()
		{
		}

		public UserMoveInstructions(bool defaultDef)
		{
			if (defaultDef)
			{
				// Create example Instruction definitions
				var instruction = new Instruction("ExampleMoveL");
				// ExampleMoveL has eight arguments, of which WObj, OptNumArg and Flag are
				// optional.
				instruction.Arguments.Add(new Argument("ToPoint", "robtarget", 1, false));
				instruction.Arguments.Add(new Argument("Speed", "speeddata", 2, false));
				instruction.Arguments.Add(new Argument("Zone", "zonedata", 3, false));
				instruction.Arguments.Add(new Argument("Tool", "tooldata", 4, false));
				instruction.Arguments.Add(new Argument("WObj", "wobjdata", 5, true));
				instruction.Arguments.Add(new Argument("NumArg", "num", 6, false));
				instruction.Arguments.Add(new Argument("OptNumArg", "num", 7, true));
				instruction.Arguments.Add(new Argument("Flag", "switch", 8, true));
				Instructions.Add(instruction);

				// ExampleMoveC puts CirPoint before ToPoint, which shifts the later numbers up by
				// one. Its last two arguments use the ANYTYPE# type string.
				instruction = new Instruction("ExampleMoveC");
				instruction.Arguments.Add(new Argument("CirPoint", "robtarget", 1, false));
				instruction.Arguments.Add(new Argument("ToPoint", "robtarget", 2, false));
				instruction.Arguments.Add(new Argument("Speed", "speeddata", 3, false));
				instruction.Arguments.Add(new Argument("Zone", "zonedata", 4, false));
				instruction.Arguments.Add(new Argument("Tool", "tooldata", 5, false));
				instruction.Arguments.Add(new Argument("WObj", "wobjdata", 6, true));
				instruction.Arguments.Add(new Argument("AnyArg", "ANYTYPE#", 7, false));
				instruction.Arguments.Add(new Argument("OptAnyArg", "ANYTYPE#", 8, true));
				Instructions.Add(instruction);
			}
		}
	}

}
