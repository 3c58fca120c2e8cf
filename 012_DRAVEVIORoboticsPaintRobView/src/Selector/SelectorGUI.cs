/*
 * Shows or clears the current selector in the main window. A null selector hides the control and
 * the machine-selector menu and tells the main form there is none. Otherwise the selector is
 * initialised with the plant structure, handed to the control, the highlighter is refreshed and
 * the menu image is set. Calls from other threads are first re-posted to the UI thread.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace DRAVEVIO.Robotics.Paint.RobView.Selector
{
    public class SelectorGUI
    {
        private SelectorControl _selectorControl;

        public SelectorGUI(SelectorControl selectorControl)
        {
            _selectorControl = selectorControl;
            SetControlsVisible(false); // set invisible at startup, when there is no selector
        }

        public void ShowSelector(IBaseGUISelector controllerSelector)
        {
            //make sure this is called from the UI thread
            if (_selectorControl.InvokeRequired)
            {
                // BeginInvoke only queues the call, so the selector is shown some time after this
                // method returns.
                _selectorControl.BeginInvoke(new ShowSelectorDelegate(this.ShowSelector), controllerSelector);
                return;
            }

            // unload the old one, if any
            if (controllerSelector == null)
            {
                SetControlsVisible(false);
                _selectorControl.Hide();
                MainForm.theApp.SelectorIsNull(true);
                return;
            }

            // set the controls visible
            SetControlsVisible(true);

            // set the new selector
            controllerSelector.InitSelector(API.PlantStructure);

            // setup the top bar (left and right)
            _selectorControl.SetSelectorControl(controllerSelector);

            // setup the highlighter
            _selectorControl.UpdateHighlighter();
      
            MainForm.theApp.SelectorIsNull(false);

            try
            {
                // A selector without an image falls back to the built-in empty-machine picture. A
                // failure here is logged and does not undo the earlier steps.
                if (controllerSelector.ButtonImage != null)
                {
                    MainForm.theApp.MachineSelectorMenuSetImage(controllerSelector.ButtonImage);
                }
                else
                {
                    MainForm.theApp.MachineSelectorMenuSetEmptyMachineImage(DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.EmptyMachine);
                }
            }
            catch (Exception e)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Only the main form's machine-selector menu is toggled here. The selector control itself
        /// is hidden separately in ShowSelector.
        /// </summary>
        private void SetControlsVisible(bool value)
        {
            MainForm.theApp.MachineSelectorMenuActivate(value);
        }

        private delegate void ShowSelectorDelegate(IBaseGUISelector controllerSelector);
    }
}
