/*
 * Replaces the visible text of a WinForms control tree with strings looked up through
 * Translation.GetString for an owner assembly. This covers control captions, list and grid column
 * headers, toolbar tooltips, context menu items and ToolTip captions. TranslateGUI hands the work
 * to ActionQueueHelper.QueueWork, and TranslateControls then walks the tree recursively, calling
 * Translate for each control and scanning the control's private ToolTip fields. Because the walk
 * may run off the UI thread, each setter checks InvokeRequired and re-enters itself through
 * Control.Invoke, while ToolTip captions are reassigned through BeginInvoke. Lookup keys are built
 * from parent, control and item names, and a null lookup result leaves the existing text in place.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using Severity = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization
{
    using DataGridView = System.Windows.Forms.DataGridView;
    using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;

    /// <summary>
    /// Holds no state of its own; it is a set of helpers that every Translation.TranslateGUI call
    /// shares.
    /// </summary>
    internal class GUITranslation
    {
        #region control translation

        #region set control informations through different Threads

        private delegate string GetControlTextCallback(Control control);

        // This will get the Text from the control.

        private string GetControlText(Control ctrl)
        {
            // From a thread that does not own the control's handle, the read is marshalled through
            // Invoke, which blocks until the UI thread returns the text; otherwise Text is read
            // directly.
            if (ctrl.InvokeRequired)
            {
                return (string) ctrl.Invoke(new GetControlTextCallback(GetControlText), new object[] {ctrl});
            }
            return ctrl.Text;
        }

        //-------------------------

        private delegate void SetTextCallback(Control control, string text);

        // This will set text property of the control.

        private void SetControlText(Control control, string text)
        {
            try
            {
                // Null means there is neither a translation nor a default, so the control keeps
                // its current text.
                if (text == null)
                {
                    return;
                }
                if (control.InvokeRequired)
                {
                    SetTextCallback d = SetControlText;
                    // Skips marshalling for controls that were disposed while the queued walk was
                    // running.
                    if (!control.IsDisposed)
                    {
                        control.Invoke(d, new object[] {control, text});
                    }
                }
                else
                {
                    //WebBrowser control can not be translated through Text. 
                    if (!(control is WebBrowser))
                    {
                        if (text != null)
                        {
                            control.Text = text;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the control name and attempted text instead of being
                // rethrown, so one failing control does not stop the rest of the walk.
                PluginAPI.Logger.Internal.LogMessage(
                    Severity.Error, control.Name, "Failed to SetControlText to {0} - ex: {1}", text, ex.Message);
            }
            
        }

        //-------------------------

        #region SetToolStripToolTip

        private delegate void SetToolTipTextCallback(ToolStrip control, Assembly ownerAssembly);

        /// <summary>
        /// This will set tooltip text property on Toolstrip items.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="ownerAssembly">The owner assembly.</param>
        private void SetToolStripToolTip(ToolStrip control, Assembly ownerAssembly)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    SetToolTipTextCallback d = SetToolStripToolTip;
                    if (!control.IsDisposed)
                    {
                        control.Invoke(d, new object[] {control, ownerAssembly});
                    }
                }
                else
                {
                    // Only items that already carry a tooltip are looked up, and that tooltip
                    // serves as the default. For example, item "btnSave" on strip "mainStrip" is
                    // keyed "mainStrip.btnSave.ToolTipTex".
                    foreach (ToolStripItem item in control.Items)
                    {
                        if (!string.IsNullOrEmpty(item.ToolTipText))
                        {
                            var toolTip = Translation.GetString(
                                control.Name + "." + item.Name + ".ToolTipTex",
                                item.ToolTipText, ownerAssembly);
                            if (toolTip != null)
                            {
                                item.ToolTipText = toolTip;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        #endregion

        //-------------------------

        #region Context menu Strip

        private delegate void SetContextMenuStripTextCallback(Control control, Assembly ownerAssembly);

        /// <summary>
        /// This will set text property on Context MenuStrip items.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="ownerAssembly">The owner assembly.</param>
        private void SetContextMenuStripText(Control control, Assembly ownerAssembly)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    SetContextMenuStripTextCallback d = SetContextMenuStripText;
                    if (!control.IsDisposed)
                    {
                        control.Invoke(d, new object[] {control, ownerAssembly});
                    }
                }
                else
                {
                    // Translate calls this only when ContextMenuStrip is non-null. Items that are
                    // not ToolStripMenuItem, such as separators, are skipped by the cast below.
                    foreach (object item in control.ContextMenuStrip.Items)
                    {
                        var menuItem = item as ToolStripMenuItem;
                        if (menuItem != null)
                        {
                            // An unnamed item is keyed by its position instead. For example, the
                            // unnamed item at index 2 of strip "ctxMenu" becomes
                            // "ctxMenu.2.contextMenuStripItem".
                            var name = string.IsNullOrEmpty(menuItem.Name)
                                ? control.ContextMenuStrip.Items.IndexOf(menuItem).ToString()
                                : menuItem.Name;
                            var text = Translation.GetString(
                                control.ContextMenuStrip.Name + "." + name +
                                ".contextMenuStripItem",
                                menuItem.Text, ownerAssembly);
                            if (text != null)
                            {
                                menuItem.Text = text;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        #endregion

        //-------------------------

        private delegate void SetColumnTextCallback(ListView listView, ColumnHeader header, string text);

        // This will set column text property of the column control.

        private void SetColumnText(ListView listView, ColumnHeader header, string text)
        {
            try
            {
                if (text == null)
                {
                    return;
                }
                // Header text is changed on the ListView's thread, since the ColumnHeader has no
                // Invoke of its own.
                if (listView.InvokeRequired)
                {
                    SetColumnTextCallback d = SetColumnText;
                    if (!listView.IsDisposed)
                    {
                        listView.Invoke(d, new object[] {listView, header, text});
                    }
                }
                else
                {
                    header.Text = text;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(
                    Severity.Error, listView.Name, "Failed to SetColumnText to {0} - ex: {1}", text, ex.Message);
            }
        }

        //-------------------------

        #region SetDataGridViewColumnText

        private delegate void SetDataGridViewColumnTextCallback(DataGridView gridView, DataGridViewColumn column, string text);

        // This will set column text property of the DataGridViewColumn control.

        /// <summary>
        /// Sets the data grid view column text.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        /// <param name="column">The column.</param>
        /// <param name="text">The text.</param>
        private void SetDataGridViewColumnText(DataGridView gridView, DataGridViewColumn column, string text)
        {
            try
            {
                if (text == null)
                {
                    return;
                }

                // Same pattern as SetColumnText, but it writes HeaderText on a DataGridViewColumn.
                if (gridView.InvokeRequired)
                {
                    SetDataGridViewColumnTextCallback d = SetDataGridViewColumnText;
                    if (!gridView.IsDisposed)
                    {
                        gridView.Invoke(d, new object[] {gridView, column, text});
                    }
                }
                else
                {
                    column.HeaderText = text;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Decides whether Translate should look up the control's own Text. Column headers and
        /// toolbar tooltips are still handled separately in Translate.
        /// </summary>
        private bool HasVisibleText(Control control)
        {
            // TabPage is tested first because it derives from Panel and would otherwise be
            // excluded by the Panel test below.
            if (control is TabPage)
            {
                return true;
            }
            //These controls no need to set text to them.
            if (control is TabControl || control is TextBox || control is ComboBox
                || control is ListView || control is Panel || control is TreeView
                || control is DataGrid || control is ToolStrip)

            {
                return false;
            }
            return true;
        }

        //-------------------------

        private void TranslateControls(Assembly ownerAssembly, Control control, TranslationCompleteDelegate callback)
        {
            // A null or unnamed control is skipped together with its whole subtree. SplitterPanel
            // is the only exception, so that named children inside a SplitContainer are still
            // reached.
            if (control == null || control.Name == "")
            {
                if (!(control is SplitterPanel))
                {
                    return;
                }
            }

            Translate(ownerAssembly, control);

            // Finds ToolTip components held in non-public instance fields declared on the
            // control's runtime type. Fields declared only on base classes are not returned.
            FieldInfo[] fields = control.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo fieldInfo in fields)
            {
                if (fieldInfo.FieldType == typeof (ToolTip))
                {
                    SetToolTipText(control, fieldInfo.GetValue(control) as ToolTip, ownerAssembly);
                }
            }

            foreach (Control ctrl in control.Controls)
            {
                // Children that implement ICustomTranslation translate themselves for the current
                // language and are not recursed into.
                if (ctrl is ICustomTranslation)
                {
                    ((ICustomTranslation) ctrl).OnTranslation(Translation.CurrentLanguage);
                }
                else
                {
                    // Recursion passes a null callback, so the callback fires once, for the root,
                    // after its subtree has been walked. ToolTip updates queued through
                    // BeginInvoke may still be pending at that point.
                    TranslateControls(ownerAssembly, ctrl, null);
                }
            }

            if (callback != null)
            {
                callback(control);
            }
        }

        private void SetToolTipText(Control parentControl, ToolTip toolTip, Assembly ownerAssembly)
        {
            if (toolTip != null && !parentControl.IsDisposed)
            {
                // BeginInvoke queues the work on the control's UI thread without waiting for it to
                // finish.
                parentControl.BeginInvoke(
                    new MethodInvoker(() =>
                        {
                            try
                            {
                                #region reflection stuff

                                // Reads the ToolTip's private "tools" Hashtable, which maps each
                                // control to an entry with a Caption property. If the field is not
                                // found, the resulting exception is logged by the outer catch.
                                var toolTipToolsField =
                                    toolTip.GetType().GetField("tools",
                                                               BindingFlags.NonPublic | BindingFlags.Instance);
                                var toolTipTools = toolTipToolsField.GetValue(toolTip) as Hashtable;
                                // Translations are collected into a separate table first because
                                // SetToolTip changes the tools table, and a Hashtable cannot be
                                // modified while its Keys are being enumerated.
                                var myTooltip = new Hashtable();
                                foreach (object tooltipKeyObj in toolTipTools.Keys)
                                {
                                    var tooltipKey = tooltipKeyObj as Control;
                                    PropertyInfo captionProperty = toolTipTools[tooltipKeyObj].GetType().GetProperty(
                                        "Caption");
                                    var captionPropValue = captionProperty.GetValue(
                                        toolTipTools[tooltipKeyObj], null).ToString();

                                    // The current caption itself is the lookup key, and there is
                                    // no default text.
                                    myTooltip.Add(tooltipKey, Translation.GetString(captionPropValue, ownerAssembly));
                                }

                                foreach (Control toolTipControl in myTooltip.Keys)
                                {
                                    try
                                    {
                                        // A null translation is written as an empty caption.
                                        var txt = myTooltip[toolTipControl] == null
                                                      ? ""
                                                      : myTooltip[toolTipControl].ToString();
                                        toolTip.SetToolTip(toolTipControl, txt);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The debug lines record which of the involved references
                                        // was null before the exception itself is logged.
                                        Logger.Internal.LogDebugMessage("Resources Tooltip",
                                                                        "toolTipControl == null" +
                                                                        (toolTipControl == null).ToString());
                                        Logger.Internal.LogDebugMessage("Resources Tooltip",
                                                                        "myTooltip == null" + (myTooltip == null).ToString());
                                        Logger.Internal.LogDebugMessage("Resources Tooltip",
                                                                        "toolTip == null" + (toolTip == null).ToString());
                                        Logger.Internal.LogDebugMessage("Resources Tooltip",
                                                                        "myTooltip[toolTipControl] == null" +
                                                                        (myTooltip[toolTipControl] == null).ToString());
                                        Logger.Internal.LogException(ex);
                                    }
                                }

                                #endregion
                            }
                            catch (Exception ex)
                            {
                                Logger.Internal.LogException(ex);
                            }
                        }));
            }
        }

        private void Translate(Assembly ownerAssembly, Control ctrl)
        {
            if (ctrl.IsDisposed)
            {
                return;
            }

            var ctrlParent = "";
            if (ctrl.Parent != null)
            {
                // Keys are "Parent.Child" unless the parent implements IControl, in which case the
                // name alone is used. For example, "btnOk" inside panel "pnlMain" is keyed
                // "pnlMain.btnOk".
                ctrlParent = ctrl.Parent is IControl ? "" : ctrl.Parent.Name + ".";
            }

            if (ctrl.Name.Length > 0)
            {
                if (HasVisibleText(ctrl))
                {
                    // The current text is passed as the default, so a missing entry returns the
                    // existing caption unchanged.
                    var text = Translation.GetString(ctrlParent + ctrl.Name, GetControlText(ctrl), ownerAssembly);
                    SetControlText(ctrl, text);
                }
            }

            if (ctrl is PluginBase)
            {
                var pluginBase = ctrl as PluginBase;
                // For a plugin control, the tooltips of the plugin's menu strip are translated as
                // well.
                if (pluginBase != null && (pluginBase.Plugin != null && pluginBase.Plugin.Menu != null))
                {
                    SetToolStripToolTip(pluginBase.Plugin.Menu, ownerAssembly);
                }
            }

            if (ctrl is ToolStrip)
            {
                SetToolStripToolTip(ctrl as ToolStrip, ownerAssembly);
            }

            if (ctrl is ListView)
            {
                var viewList = (ListView) ctrl;
                foreach (ColumnHeader header in viewList.Columns)
                {
                    // An unnamed column is keyed by index, for example "lvItems.colIdx0" for the
                    // first column of ListView "lvItems".
                    if (string.IsNullOrEmpty(header.Name))
                    {
                        SetColumnText(
                            viewList, header,
                            Translation.GetString(
                                viewList.Name + ".colIdx" + header.Index, header.Text, ownerAssembly));
                    }
                    else
                    {
                        SetColumnText(
                            viewList, header,
                            Translation.GetString(viewList.Name + "." + header.Name, header.Text, ownerAssembly));
                    }
                }
            }

            if (ctrl is DataGridView)
            {
                var viewGrid = (DataGridView) ctrl;
                foreach (DataGridViewColumn header in viewGrid.Columns)
                {
                    // Grid columns follow the same naming rule, for example "gridData.colIdx1" or
                    // "gridData.colName".
                    if (string.IsNullOrEmpty(header.Name))
                    {
                        SetDataGridViewColumnText(
                            viewGrid, header,
                            Translation.GetString(
                                viewGrid.Name + ".colIdx" + header.Index, header.HeaderText, ownerAssembly));
                    }
                    else
                    {
                        SetDataGridViewColumnText(
                            viewGrid, header,
                            Translation.GetString(
                                viewGrid.Name + "." + header.Name, header.HeaderText, ownerAssembly));
                    }
                }
            }

            if (ctrl.ContextMenuStrip != null)
            {
                SetContextMenuStripText(ctrl, ownerAssembly);
            }
        }
        #endregion

        internal void TranslateGUI(
            Assembly ownerAssembly,
            Control control,
            TranslationCompleteDelegate callback)
        {
            // The walk runs inside the queued action. Any exception is logged, and in that case
            // the callback is never invoked.
            ActionQueueHelper.QueueWork(
                () =>
                    {
                        try
                        {
                            TranslateControls(ownerAssembly, control, callback);
                        }
                        catch (Exception ex)
                        {
                            Logger.Internal.LogException(ex);
                        }
                    }, "TranslateGUI", 2);
        }
    }
}
