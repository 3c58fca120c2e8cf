/*
 * Lists a GenericValueEditor's standard values in a drop-down for a property grid and returns the
 * item the user picks. EditValue looks up the editor service and builds the list box on first use,
 * then keeps both for later calls. Each call refills the list and sizes it from the measured text
 * and editor.Bounds. It then blocks in DropDownControl until a selection change closes the
 * drop-down. StandardValuesListBox draws each item as a painted preview, as text, or as both,
 * depending on paintValueSupported and ShowPreviewOnly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;

namespace ILOG
{
    class StandardValuesUIEditor : UITypeEditor
    {
        private GenericValueEditor editor;
        private StandardValuesListBox listbox;
        /// <summary>
        /// Taken from the first provider that offers it and reused afterwards; OnListBoxChanged
        /// depends on it being set before any selection change.
        /// </summary>
        private IWindowsFormsEditorService edSvc = null;

        public StandardValuesUIEditor(GenericValueEditor editor) { this.editor = editor; }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            if (edSvc == null)
            {
                edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            }
            if (edSvc != null)
            {
                if (listbox == null)
                {
                    // The list box and its handler are created only once, so repeated edits never
                    // attach a second SelectedIndexChanged handler.
                    listbox = new StandardValuesListBox(editor);
                    listbox.SelectedIndexChanged += new EventHandler(OnListBoxChanged);
                }
                Object[] values = editor.GetStandardValues();
                listbox.Items.Clear();
                int labelWidth = 0;
                Font font = listbox.Font;
                using (Graphics g = listbox.CreateGraphics())
                {
                    foreach (Object v in values)
                    {
                        // Duplicate values (by Items.Contains equality) are skipped, so only the
                        // first of equal values appears.
                        if (!listbox.Items.Contains(v))
                        {
                            String text = editor.GetValueAsText(v);
                            // Text is only measured when it will be drawn; with ShowPreviewOnly,
                            // labelWidth stays 0 and the width comes from the bounds alone.
                            if (!editor.ShowPreviewOnly)
                            {
                                labelWidth = (int)Math.Max(labelWidth, g.MeasureString(text, font).Width);
                            }
                            listbox.Items.Add(v);
                        }
                    }
                }
                if (editor.paintValueSupported)
                {
                    // Leaves room for the 22-pixel shift that OnDrawItem gives the text when a
                    // swatch sits in front of it, plus a small margin.
                    labelWidth += 24;
                }
                {
                    Rectangle bounds = editor.Bounds;

                    listbox.SelectedItem = value;
                    // Clamped between one text row and 200 pixels; for example, a 13-pixel font
                    // with a preferred height of 400 gives 200, and an empty list gives 15.
                    listbox.Height = Math.Max(font.Height + 2, Math.Min(200, listbox.PreferredHeight));
                    listbox.Width = Math.Max(labelWidth, bounds.Width);

                    edSvc.DropDownControl(listbox);
                    // If nothing ends up selected, for instance because the current value is not
                    // among the standard values, the incoming value is returned unchanged.
                    if (listbox.SelectedItem != null)
                    {
                        return listbox.SelectedItem;
                    }
                    return value;
                }

            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Any selection change closes the drop-down, so a single click commits the choice.
        /// </summary>
        private void OnListBoxChanged(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }
    }

    class StandardValuesListBox : ListBox
    {
        private GenericValueEditor editor;

        public StandardValuesListBox(GenericValueEditor control)
        {
            editor = control;
            this.BorderStyle = BorderStyle.None;
            this.IntegralHeight = false;
            // OwnerDrawVariable makes the list call OnMeasureItem for each item's height and
            // OnDrawItem for its content.
            this.DrawMode = DrawMode.OwnerDrawVariable;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // The background is drawn before the index check, so even an invalid index clears its
            // area.
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                return;
            }

            Object item = Items[e.Index];
            Rectangle stringBounds = e.Bounds;
            if (editor.paintValueSupported)
            {
                Pen pen = new Pen(this.ForeColor);
                try
                {
                    Rectangle rect = e.Bounds;
                    // DrawRectangle covers Height + 1 rows, so one row is removed to keep the
                    // outline inside the item.
                    rect.Height -= 1;

                    if (editor.ShowPreviewOnly)
                    {
                        // In preview-only mode the swatch fills the row, minus 2 pixels on the
                        // left and 3 on the right.
                        rect.X += 2;
                        rect.Width -= 5;
                    }
                    else
                    {
                        // Otherwise a 20-pixel swatch starts 2 pixels in, and the text is pushed
                        // 22 pixels right to sit after it.
                        rect.Width = 20;
                        rect.X += 2;

                        stringBounds.X += 22;
                        stringBounds.Width -= 22;
                    }

                    editor.Editor.PaintValue(item, e.Graphics, rect);
                    e.Graphics.DrawRectangle(pen, rect);
                }
                finally
                {
                    pen.Dispose();
                }
            }
            // Text is skipped only when the item is painted and shown as a preview alone.
            if(!editor.ShowPreviewOnly ||
                !editor.paintValueSupported)
            {
                Brush brush = new SolidBrush(e.ForeColor);
                StringFormat sf = new StringFormat();
                try
                {
                    e.Graphics.DrawString(editor.GetValueAsText(item), Font, brush, stringBounds, sf);
                }
                finally
                {
                    brush.Dispose();
                    sf.Dispose();
                }
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            // Adds one pixel to the default height to match the row taken off the swatch rectangle
            // in OnDrawItem.
            e.ItemHeight += 1;
        }
    }
}
