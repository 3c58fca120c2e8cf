using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class BrushColor
	{
		#region Properties

		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Color { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// This constructor is required for serialization.
		/// </summary>
		public BrushColor()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BrushColor" /> class with the name and color of the brush.
		/// </summary>
		/// <param name="name">The brush name.</param>
		/// <param name="color">The brush color.</param>
		public BrushColor(string name, string color)
		{
			Name = name;
			Color = color;
		}

		#endregion
	}

	/// <summary>
	/// Default brush list of twenty entries; the colour view resets brushes by index into this
	/// list.
	/// </summary>
	public class BrushColorDefinition
	{
		#region Properties

		public List<BrushColor> BrushColors { get; set; } = new List<BrushColor>();
		#endregion

		#region Constructors

		/// <summary>
		/// This constructor is required for serialization.
		/// </summary>
		public BrushColorDefinition()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BrushColorDefinition" /> class and optionally creates the default brush definitions.
		/// </summary>
		/// <param name="defaultDef">Create the default brush definitions.</param>
		public BrushColorDefinition(bool defaultDef)
		{
			// Create the default brush definitions
			if (defaultDef)
			{
				BrushColors.Add(new BrushColor("Brush 1", "Maroon"));
				BrushColors.Add(new BrushColor("Brush 2", "Red"));
				BrushColors.Add(new BrushColor("Brush 3", "Orange"));
				BrushColors.Add(new BrushColor("Brush 4", "Yellow"));
				BrushColors.Add(new BrushColor("Brush 5", "Green"));
				BrushColors.Add(new BrushColor("Brush 6", "Blue"));
				BrushColors.Add(new BrushColor("Brush 7", "Purple"));
				BrushColors.Add(new BrushColor("Brush 8", "Gray"));
				BrushColors.Add(new BrushColor("Brush 9", "Silver"));
				BrushColors.Add(new BrushColor("Brush 10", "Gold"));
				BrushColors.Add(new BrushColor("Brush 11", "Goldenrod"));
				BrushColors.Add(new BrushColor("Brush 12", "IndianRed"));
				BrushColors.Add(new BrushColor("Brush 13", "Cyan"));
				BrushColors.Add(new BrushColor("Brush 14", "Tan"));
				BrushColors.Add(new BrushColor("Brush 15", "Teal"));
				BrushColors.Add(new BrushColor("Brush 16", "SlateBlue"));
				BrushColors.Add(new BrushColor("Brush 17", "CornFlowerBlue"));
				BrushColors.Add(new BrushColor("Brush 18", "DarkSlateGray"));
				BrushColors.Add(new BrushColor("Brush 19", "DarkSalmon"));
				BrushColors.Add(new BrushColor("Brush 20", "DarkSeaGreen"));
			}
		}

		#endregion
	}
}
