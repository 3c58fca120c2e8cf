using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend.Controls
{
    /// <summary>
    /// Defines a legend control that will be activated when a signal is shown in the
    /// Legend view.
    /// </summary>
    public class LegendSignalControl
    {
        /// <summary>
        /// Image list shared by all created legend controls
        /// </summary>
        protected static ImageList s_list;

        /// <summary>
        /// Gets the image list that has the icons used by all legend controls
        /// </summary>
        private static ImageList imageList
        {
            get
            {
                // Built on first use and shared by every instance. Magenta pixels in the loaded
                // bitmap draw as transparent.
                if (s_list == null)
                {
                    s_list = new ImageList();
                    s_list.TransparentColor = System.Drawing.Color.Magenta;
                    s_list.ImageSize = new Size(16, 16);
                    s_list.Images.Add(TrendDrawing.LoadImage("critical.bmp"));
                }
                return s_list;
            }
        }

        /// <summary>
        /// Inside this class the name Action refers to this parameterless delegate, not
        /// System.Action.
        /// </summary>
        public delegate void Action();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="signal">Signal that is drawn in the legend view</param>
        public LegendSignalControl(Signal signal)
        {
            // Store signal
            m_signal = signal;
            m_toolTip = new ToolTip();

            // Init buttons
            m_btnColor = new Button();
            m_btnRemove = new Button();
            m_toolTip.SetToolTip(m_btnRemove, "Remove signal from legend");
            m_CmbAxis = new ComboBox();
            m_colorDialog = new ColorDialog();

            // Setup button events and appearance
            SetupControls();

        }

        /// <summary>
        /// Gets/sets the height of the control.
        /// </summary>
        public virtual int ControlHeight { 
          get{ return controlHeight; }
          protected set{ controlHeight = value;  } 
        }

        protected int controlHeight = 26;

        /// <summary>
        /// Setup/releases the legend control with model data.
        /// </summary>
        /// <param name="document">Model document</param>
        internal void DataBind(AnalogDocument document)
        {
            // Detach from any previously bound document
            if (m_document != null)
            {
                m_document.OnAxesCollectionChanged -= new EventHandler<AxisChangedEventArgs>(document_OnAxesCollectionChanged);
            }

            // Store document
            m_document = document;

            // Register to event in document to get information when the Axes collection changes
            if (document != null)
            {
                // The document holds this handler until DeleteEvent or a later DataBind detaches
                // it. Only the currently bound document is subscribed.
                document.OnAxesCollectionChanged += new EventHandler<AxisChangedEventArgs>(document_OnAxesCollectionChanged);
                // Update combo with axes
                AddAxisToComboBox();
            }
        }

        /// <summary>
        /// Gets the signal belonging to this control.
        /// </summary>
        public Signal Signal
        {
            get { return m_signal; }
        }

        /// <summary>
        /// If axis configuration has been changed in another legend control then the axis 
        /// combo box needs to be updated.
        /// </summary>
        public void UpdateAxisInComboBox()
        {
            AddAxisToComboBox();
        }

        /// <summary>
        /// Called when the control is removed.
        /// </summary>
        public void DeleteEvent()
        {
            // Clean up
            if (m_document != null)
            {
                // A new delegate instance is enough to unsubscribe, because delegates compare
                // equal by target and method.
                m_document.OnAxesCollectionChanged -= new EventHandler<AxisChangedEventArgs>(document_OnAxesCollectionChanged);
                m_document = null;
            }
        }

        /// <summary>
        /// Fires when a new axis has has been added to the model.
        /// </summary>
        /// <param name="sender">The model</param>
        /// <param name="e">Event arguments</param>
        private void document_OnAxesCollectionChanged(object sender, AxisChangedEventArgs e)
        {
            // Every bound legend control rebuilds its list, including the one whose "New"
            // selection added the axis.
            AddAxisToComboBox();
        }

        /// <summary>
        /// Sets up the events and appearance of the buttons and the combo box.
        /// </summary>
        private void SetupControls()
        {
            //-----------------------------
            // Color button
            m_btnColor.Click += new EventHandler(m_button_Click);
            m_btnColor.Height = 20;
            m_btnColor.Width = 20;
            m_btnColor.FlatStyle = FlatStyle.Flat;
            m_btnColor.Text = "";

            //-------------------------------
            // Remove button
            m_btnRemove.Click += new EventHandler(m_btnRemove_Click);
            m_btnRemove.Paint += new PaintEventHandler(m_btnRemove_Paint);
            m_btnRemove.Size = new System.Drawing.Size(16, 16);
            m_btnRemove.FlatStyle = FlatStyle.Flat;

            m_btnRemove.Text = "";


            //-----------------
            // Axis selection combo

            m_CmbAxis.SelectedIndexChanged += new EventHandler(m_CmbAxis_SelectedIndexChanged);
            m_CmbAxis.BackColor = System.Drawing.Color.WhiteSmoke;
            m_CmbAxis.Font = TrendDrawing.Font;
            m_CmbAxis.Height = 16;
            m_CmbAxis.Width = 35;
        }

        /// <summary>
        /// Draws the remove button with flat background.
        /// </summary>
        /// <param name="sender">The remove button</param>
        /// <param name="e">Event arguments</param>
        private void m_btnRemove_Paint(object sender, PaintEventArgs e)
        {
            // Draws an X from corner to corner, then a circle inset by 2 px. The Region is set to
            // a circle inset by only 1 px, so the button is clipped to a round shape that hides
            // the X's ends. For the 16x16 button the circle is drawn in (2,2,12,12) and the region
            // is (1,1,14,14).
            GraphicsPath graphPath = new GraphicsPath();
            Rectangle rect = m_btnRemove.ClientRectangle;
            e.Graphics.DrawLine(Pens.Black, new Point(rect.X, rect.Y), new Point(rect.Width, rect.Height));
            e.Graphics.DrawLine(Pens.Black, new Point(rect.Width, rect.Y), new Point(rect.X, rect.Height));

            rect.Inflate(-2, -2);
            e.Graphics.DrawEllipse(Pens.Black, rect);
            rect.Inflate(1, 1);
            graphPath.AddEllipse(rect);
            m_btnRemove.Region = new Region(graphPath);
        }

        /// <summary>
        /// Button to remove a signal from display.
        /// </summary>
        /// <param name="sender">The remove button</param>
        /// <param name="e">Event arguments</param>
        private void m_btnRemove_Click(object sender, EventArgs e)
        {
            Control btnRemove = sender as Control;
            OnRemoveButtonClick(btnRemove);
        }

        /// <summary>
        /// Removes the signal.
        /// </summary>
        /// <param name="senderControl">Parent control</param>
        protected virtual void OnRemoveButtonClick(Control senderControl)
        {
            // Remove signal
            m_document.AddSignalToFilter(m_signal.Name);

            // If analog then remove from axis
            AnalogSignal analogSignal = m_signal as AnalogSignal;
            if (analogSignal != null)
            {
                // This has the same effect as choosing the empty entry in the axis combo.
                analogSignal.Axis = null;
                analogSignal.Show = false;
            }
        }

        /// <summary>
        /// Fires when the color button has been pressed.
        /// </summary>
        /// <param name="sender">The color button</param>
        /// <param name="e">Event arguments</param>
        private void m_button_Click(object sender, EventArgs e)
        {
            // The dialog starts at the current colour and its result is ignored. A cancelled
            // dialog therefore hands back the same colour.
            m_colorDialog.Color = m_signal.Color;
            m_colorDialog.ShowDialog();
            m_signal.Color = m_colorDialog.Color;
            m_btnColor.BackColor = m_signal.Color;
            // Parent is only set once AddButtons has added the button. The parent is repainted so
            // the legend shows the new colour.
            m_btnColor.Parent.Invalidate();
        }

        /// <summary>
        /// Fires when a new axis has been selected in the combo box.
        /// </summary>
        /// <param name="sender">Combo box</param>
        /// <param name="e">Event arguments</param>
        private void m_CmbAxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo holds three kinds of items: "" (no axis), "New" (create an axis) and
            // AnalogAxis objects. So at most one of the axis branch and the string branch runs.
            AnalogAxis axis = m_CmbAxis.SelectedItem as AnalogAxis;
            if (axis != null)
            {
                AnalogSignal signal = m_signal as AnalogSignal;
                // AddAxisToComboBox sets SelectedItem, which raises this event again. This check
                // turns that re-selection of the current axis into a no-op. Items.Clear also
                // raises the event, but with no selection, so neither branch below runs.
                if ((signal != null) && (signal.Axis != axis))
                {
                    signal.Show = true;
                    signal.Axis = axis;
                }
            }

            // Check if this is the combo-entry string "New" in the combo box selection
            string s = m_CmbAxis.SelectedItem as string;
            if (s != null)
            {
                // Must match the literal added in AddAxisToComboBox.
                if (s == "New")
                {
                    // Create a new axis and select this axis for this signal
                    if (m_document != null)
                    {
                        // Calculate a unique axis id
                        string sId = m_document.FindVacantAxisId();
                        // A null id means no axis can be created. The selection then stays on
                        // "New" and the signal keeps its current axis.
                        if (sId != null)
                        {
                            AnalogAxis axis2 = new AnalogAxis(sId, true);
                            // Only the first axis in the document gets its grid shown.
                            if (m_document.Axes.Count == 0)
                            {
                                axis2.ShowGrid = true;
                            }

                            // The signal is moved to the new axis before AddAxis is called. The
                            // repopulation that AddAxis triggers then finds Axis == axis2 with
                            // Show true and selects the new axis in the combo.
                            AnalogSignal signal2 = m_signal as AnalogSignal;
                            if (signal2 != null)
                            {
                                signal2.Show = true;
                                signal2.Axis = axis2;
                            }

                            // Register the axis in the document
                            // NB! This will trigger the repopulation of the combo box
                            m_document.AddAxis(axis2);
                        }
                    }
                }
                else if (s == "")
                {
                    // Remove signal from axis
                    AnalogSignal signal = m_signal as AnalogSignal;
                    if (signal != null)
                    {
                        signal.Axis = null;
                        signal.Show = false;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the background in the control for a signal in the legend view
        /// </summary>
        /// <param name="parent">Parent control</param>
        /// <param name="graphics">Graphics object</param>
        /// <param name="rect">Drawing rectangle</param>
        /// <param name="nY">Draw position</param>
        public virtual void DrawInLegendBackGround(Control parent, Graphics graphics, Rectangle rect, int nY)
        {
            DrawInLegendBackGround(parent, graphics, rect, nY, true);
        }


        /// <summary>
        /// Draws the background in the control for a signal in the legend view
        /// </summary>
        /// <param name="parent">Parent control</param>
        /// <param name="graphics">Graphics object</param>
        /// <param name="rect">Drawing rectangle</param>
        /// <param name="nY">Draw position</param>
        /// <param name="drawLine">Set to draw a line at the bottom of the control</param>
        public virtual void DrawInLegendBackGround(Control parent, Graphics graphics, Rectangle rect, int nY, bool drawLine)
        {
            // Rows are 20 px high. The text starts at x = 30, to the right of the 20 px colour
            // button placed at x = 5.
            int rectHeight = 20;
            int startXText = rectHeight + 10;

            // The width of the text box
            int textWidth = rect.Width / 2;
            // For a 300 px wide rect textWidth is 220; for 120 px it is 60.
            if (rect.Width > 150)
                textWidth = rect.Width - 80;

            // Draw text, set bounding rectangle and allow for clipping the text, in cases where we have
            // not enough space.
            int textNy = (int)(nY + 11 - graphics.MeasureString(m_signal.Name, TrendDrawing.Font).Height / 2);

            Rectangle textRect;
            SizeF size = graphics.MeasureString(m_signal.Name, TrendDrawing.Font);
            // A name that would overrun is clipped to textWidth - 35. With a 300 px rect that
            // gives 185 px from x = 30, ending at 215, left of the combo at 240.
            if (size.Width + startXText > textWidth)
            {
                textRect = new Rectangle(startXText, textNy, textWidth - rectHeight -15, rectHeight);
            }
            else
            {
                textRect = new Rectangle(startXText, textNy, (int)(graphics.MeasureString(m_signal.Name, TrendDrawing.Font).Width) + 2, rectHeight);
            }

            graphics.Clip = new Region(textRect);
            graphics.DrawString(m_signal.Name, TrendDrawing.Font, TrendDrawing.BrushBlack, startXText, textNy);
            // The buttons are repositioned on every draw, so their layout follows the current rect
            // width.
            SetupButtons(rect, nY);

            // nY is local, so this only places the divider 23 px below the row top. Callers step
            // rows on their own.
            nY += rectHeight + 5;

            // Restore clipping
            graphics.Clip = new Region();

            // The clip was reset just above, so the divider is not cut off by the text rectangle.
            if (drawLine)
            {
                // Draw line at bottom
                graphics.DrawLine(TrendDrawing.PenLightGray, 4, nY - 2, rect.Width - 8, nY - 2);
            }
        }

        /// <summary>
        /// Adds the buttons to the parent controls.
        /// </summary>
        /// <param name="parent">Parent control</param>
        public virtual void AddButtons(Control parent)
        {
            parent.BeginInvokeCheckDisposed(() =>
            {
                // The colour is set before the button is added, so it first appears in the
                // signal's colour.
                m_btnColor.BackColor = m_signal.Color;
                parent.Controls.Add(m_btnColor);
                parent.Controls.Add(m_CmbAxis);
                parent.Controls.Add(m_btnRemove);
           });
        }

        /// <summary>
        /// Removes buttons belonging to this signal.
        /// </summary>
        /// <param name="parent">Parent control</param>
        public virtual void RemoveButtons(Control parent)
        {   
             parent.BeginInvokeCheckDisposed(() =>
             {           
                parent.Controls.Remove(m_btnColor);
                parent.Controls.Remove(m_CmbAxis);
                parent.Controls.Remove(m_btnRemove);
             });
        }

        /// <summary>
        /// Configures the position of the buttons.
        /// </summary>
        /// <param name="rect">Drawing rectangle</param>
        /// <param name="nY">Draw position</param>
        private void SetupButtons(Rectangle rect, int nY)
        {
            m_btnColor.Top = nY;
            m_btnColor.Left = 5;
            // The controls are anchored to the right edge. With width 300 the remove button sits
            // at 279 and the combo at 240, 35 px wide and ending at 275. The Top offsets centre
            // the 16 px controls against the 20 px colour button.
            m_btnRemove.Left = rect.Width - 21;
            m_btnRemove.Top = nY + 3;
            m_CmbAxis.Left = rect.Width - 60;
            m_CmbAxis.Top = nY + 2;
        }

        /// <summary>
        /// Selects available axes from the document and populates the combo box.
        /// </summary>
        private void AddAxisToComboBox()
        {
            // Remove old content
            m_CmbAxis.Items.Clear();

            // Add axes from document
            m_CmbAxis.Items.Add("");
            // "" clears the signal's axis and hides it; "New" creates an axis.
            m_CmbAxis.Items.Add("New");
            AnalogSignal analogSignal = m_signal as AnalogSignal;
            // Non-analog signals only get the "" and "New" entries and never show a selected axis.
            if (analogSignal == null)
            {
                return;
            }


            if (m_document != null)
            {
                // Get all analog axes
                m_CmbAxis.Items.AddRange(m_document.Axes.ToArray());

                // If the signal is hidden or has no axis in the list, nothing is selected, since
                // Clear has emptied the selection.
                foreach (AnalogAxis axis in m_document.Axes)
                {
                    if (analogSignal.Axis == axis && analogSignal.Show)
                    {
                        m_CmbAxis.SelectedItem = axis;
                    }
                }
            }
        }

        #region Protected data members

        /// <summary>
        /// Signal that is drawn in the control
        /// </summary>
        protected Signal m_signal;

        /// <summary>
        /// Model document
        /// </summary>
        protected AnalogDocument m_document;

        /// <summary>
        /// Button for showing/changing color
        /// </summary>
        protected Button m_btnColor = null;

        /// <summary>
        /// Button to hide the signal
        /// </summary>
        protected Button m_btnRemove = null;

        /// <summary>
        /// Color dialog
        /// </summary>
        protected ColorDialog m_colorDialog = null;

        /// <summary>
        /// Combo box used to select axis scale or to add a new axis
        /// </summary>
        protected ComboBox m_CmbAxis = null;

        /// <summary>
        /// Tooltip for remove button
        /// </summary>
        protected ToolTip m_toolTip;
        #endregion
    }
}
