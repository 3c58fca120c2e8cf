/*
 * A view model that lists one tree item per loaded program, for binding through its Modules
 * property. The constructor subscribes to the controller's ModelUpdated event. ProgramOpen
 * rebuilds the list, and ProgramSelected only asks existing items to refresh their selection. The
 * list and the static GuiDispatcher both use the dispatcher of the thread that built the instance,
 * so it must be constructed on the GUI thread.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System.Windows.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor{
	public class ModuleTreeViewViewModel:INotifyPropertyChanged{

		private DrawableController _controller;
		private ShopFloorEditorSettings _shopFloorEditorSettings;
		/// <summary>
		/// Static, so all instances share it and the last constructed instance decides its value.
		/// </summary>
		private static Dispatcher _guiDispatcher;

		internal ModuleTreeViewViewModel(DrawableController controller, ShopFloorEditorSettings shopFloorEditorSettings) {
			_controller = controller;
			_shopFloorEditorSettings = shopFloorEditorSettings;

			_guiDispatcher = Dispatcher.CurrentDispatcher;

			// The dispatcher of the constructing thread is passed to DispatchingCollection as
			// well.
			_modules = new DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel>(
				new ObservableCollection<TreeViewItemViewModel>(),
				Dispatcher.CurrentDispatcher);

			_controller.ModelUpdated += new EventHandler<DrawableControllerEventArgs>(_controller_ModelUpdated);
		}

		public static Dispatcher GuiDispatcher {
			get {
				return _guiDispatcher;
			}
		}

		void _controller_ModelUpdated(object sender, DrawableControllerEventArgs e) {
			if (e.Reason == DrawableControllerReason.ProgramOpen) {
				if (_modules != null) {
					// Rebuilt from scratch: items of closed programs vanish, and order follows
					// _controller.RapidPrograms.
					_modules.Clear();

					foreach (RapidProgram rapidProgram in _controller.RapidPrograms) {
						// Programs with no document or with zero lines get no entry.
						if (rapidProgram.Document != null)
						{
							if (rapidProgram.Document.Lines > 0)
							{
								_modules.Add(new ModuleViewModel(null, _controller, rapidProgram, _shopFloorEditorSettings));
							}
						}
					}
				}
			} else if (e.Reason == DrawableControllerReason.ProgramSelected) {
				if (_modules != null) {
					// Nothing is added or removed here, so a program opened without a ProgramOpen
					// update stays unlisted.
					foreach (TreeViewItemViewModel task in _modules) {
						task.RefreshSelected();
					}
				}
			} 
		}

		#region INotifyPropertyChanged Members

		public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util.DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel> Modules {
			get {
				return _modules;
			}
		}

		private readonly DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util.DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel> _modules;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName) {
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
