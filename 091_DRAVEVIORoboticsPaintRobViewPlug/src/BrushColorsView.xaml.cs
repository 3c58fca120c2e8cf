/*
 * Edits brush colors through a list of brush view models and a combo box of color names that
 * follows the selected row. Picking a row shows its color in the combo, and picking a combo entry
 * writes that color into the row. The reset buttons copy colors by row index from a newly built
 * default brush definition.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public partial class BrushColorsView : UserControl
	{
		#region data

		/// <summary>
		/// The first twenty names match the default brush colors in the same order. The reset
		/// handlers rely on this when they select a combo entry by row index.
		/// </summary>
		internal static string[] NamedColors = new[]
		{
			"Maroon", "Red", "Orange", "Yellow", "Green", "Blue", "Purple", "Gray", "Silver", "Gold", "Goldenrod", "IndianRed", "Cyan", "Tan", "Teal",
			"SlateBlue", "CornFlowerBlue", "DarkSlateGray", "DarkSalmon", "DarkSeaGreen", "DarkSlateBlue", "DeepPink", "DeepSkyBlue", "GreenYellow",
			"HotPink", "LightSeaGreen", "LightSteelBlue", "Magenta", "MediumPurple", "Olive", "OrangeRed", "Palegreen", "Plum", "CadetBlue", "Tomato",
			"YellowGreen", "LightGreen", "Peru", "Brown", "Coral"
		};

		#endregion

		#region Constructors

		public BrushColorsView()
		{
			InitializeComponent();
		}

		#endregion

		#region Translation

		public void Translate()
		{
			tbBrushColorsParName.Text = PluginAPI.Localization.Translation.GetString("tbBrushColorsParName.Text", "Name");
			tbBrushColorsParColor.Text = PluginAPI.Localization.Translation.GetString("tbBrushColorsParColor.Text", "Color");
			// The second pair of text blocks reuses the first pair's translation keys, so both
			// pairs show the same words.
			tbBrushColorsParName2.Text = PluginAPI.Localization.Translation.GetString("tbBrushColorsParName.Text", "Name");
			tbBrushColorsParColor2.Text = PluginAPI.Localization.Translation.GetString("tbBrushColorsParColor.Text", "Color");

			lblBrushColorsParChangeSelected.Content = PluginAPI.Localization.Translation.GetString("lblBrushColorsParChangeSelected.Content", "Change selected:");
			btnBrushColorsParDefaultSelected.Content = PluginAPI.Localization.Translation.GetString("btnBrushColorsParDefaultSelected.Content", "Default selected");
			btnBrushColorsParDefaultAll.Content = PluginAPI.Localization.Translation.GetString("btnBrushColorsParDefaultAll.Content", "Default all");
		}

		#endregion

		#region Events

		private void BrushColorsView_OnLoaded(object sender, RoutedEventArgs e)
		{
			cbNamedColors.ItemsSource = NamedColors.ToList();
			// Selecting the first row fires the list's selection handler, which then shows that
			// row's color in the combo.
			lvBrushColors.SelectedIndex = 0;
		}

		private void lvBrushColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The combo handler is unhooked while the combo follows the row, so this sync does not
			// write the color back into the view model.
			cbNamedColors.SelectionChanged -= cbNamedColors_SelectionChanged;
			if (lvBrushColors.SelectedItem != null)
			{
				var vm = lvBrushColors.SelectedItem as BrushColorViewModel;
				cbNamedColors.SelectedItem = vm.Color;
			}
			cbNamedColors.SelectionChanged += cbNamedColors_SelectionChanged;
		}

		private void cbNamedColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var namedColor = cbNamedColors.SelectedItem as string;
			
			if (lvBrushColors.SelectedItem != null)
			{
				(lvBrushColors.SelectedItem as BrushColorViewModel).Color = namedColor;
			}
		}

		/// <summary>
		/// Assumes the rows are in default brush order. Row 4 gets Green, and combo index 4 is also
		/// Green. With no row selected the index is -1, so no color is written.
		/// </summary>
		private void btnBrushColorsParDefaultSelected_Click(object sender, RoutedEventArgs e)
		{
			var v = new BrushColorDefinition(true);
			if (lvBrushColors.SelectedItem != null)
			{
				(lvBrushColors.SelectedItem as BrushColorViewModel).Color = v.BrushColors[lvBrushColors.SelectedIndex].Color;
			}

			cbNamedColors.SelectedIndex = lvBrushColors.SelectedIndex;
		}

		private void btnBrushColorsParDefaultAll_Click(object sender, RoutedEventArgs e)
		{
			var v = new BrushColorDefinition(true);
			// The loop covers all twenty defaults, so the list must hold at least twenty rows.
			for (int i = 0; i < v.BrushColors.Count; i++)
			{
				(lvBrushColors.Items[i] as BrushColorViewModel).Color = v.BrushColors[i].Color;
			}
			
			cbNamedColors.SelectedIndex = lvBrushColors.SelectedIndex;
		}

		#endregion
	}
}
