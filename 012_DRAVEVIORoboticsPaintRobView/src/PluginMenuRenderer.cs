/*
 * Replaces the standard WinForms tool strip rendering for the main form's menu. The strip
 * background and menu items get a diagonal gradient from light to dark system colours, and the
 * border is drawn as a focus rectangle. Selected items get blue text, separators are drawn as two
 * vertical lines, and checked buttons are shown sunken. Gradient brushes are cached in fields and
 * rebuilt only when the strip's client rectangle changes.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

// This class is used to change shape of the menu on the main RobView form
namespace DRAVEVIO.Robotics.Paint.RobView
{
    public class PluginMenuRenderer : ToolStripRenderer
    {
        private Brush m_BackgroundBrush;
        private Brush m_BackgroundMenuBrush;
        /// <summary>
        /// Cache key for both brushes: the client rectangle they were built for.
        /// </summary>
        private Rectangle m_LastClientRect;

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            base.OnRenderToolStripBackground(e);

            if (this.m_BackgroundBrush == null ||
                !e.ToolStrip.ClientRectangle.Equals(this.m_LastClientRect))
            {
                // The gradient spans the whole client rectangle, so each region shows its share of
                // one continuous gradient rather than its own.
                this.m_BackgroundBrush = new LinearGradientBrush(
                    e.ToolStrip.ClientRectangle, SystemColors.ControlLightLight, SystemColors.ControlDarkDark ,
                    LinearGradientMode.ForwardDiagonal);
                this.m_LastClientRect = e.ToolStrip.ClientRectangle;
            }

            e.Graphics.FillRectangle(this.m_BackgroundBrush, e.AffectedBounds);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            base.OnRenderToolStripBorder(e);

            ControlPaint.DrawFocusRectangle(e.Graphics, e.AffectedBounds,
                SystemColors.ControlLightLight, SystemColors.ControlDarkDark);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderMenuItemBackground(e);

            if (this.m_BackgroundMenuBrush == null ||
                !e.ToolStrip.ClientRectangle.Equals(this.m_LastClientRect))
            {
                this.m_BackgroundMenuBrush = new LinearGradientBrush(
                    e.ToolStrip.ClientRectangle, SystemColors.ControlLightLight, SystemColors.ControlDarkDark,
                    LinearGradientMode.ForwardDiagonal);
                this.m_LastClientRect = e.ToolStrip.ClientRectangle;
            }

            GraphicsState state = e.Graphics.Save();
            // The transform shifts by minus the item's offset. The item's bounds, given in strip
            // coordinates, are therefore filled at the item's own origin. Save and Restore keep
            // the shift from leaking into later drawing.
            e.Graphics.TranslateTransform(-e.Item.Bounds.X, -e.Item.Bounds.Y);
            e.Graphics.FillRectangle(this.m_BackgroundMenuBrush, e.Item.Bounds);
            e.Graphics.Restore(state);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Only the selected item changes colour; all others keep the colour supplied by the
            // caller.
            e.TextColor = e.Item.Selected ? Color.Blue : e.TextColor;
            base.OnRenderItemText(e);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            Color colorInner = Color.DarkGray;
            Color colorOuter = Color.Gray;

            Pen penInner = new Pen(colorInner);
            Pen penOuter = new Pen(colorOuter);

            // Width is smaller than height!!
            int separatorLine = e.Item.Bounds.Width / 2;

            e.Graphics.DrawLine(penInner, separatorLine, e.Item.Bounds.Top, separatorLine, e.Item.Bounds.Bottom - 1);
            separatorLine++;
            e.Graphics.DrawLine(penOuter, separatorLine, e.Item.Bounds.Top + 1, separatorLine, e.Item.Bounds.Bottom );
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderButtonBackground(e);

            // The cast assumes this handler only runs for ToolStripButton items.
            ToolStripButton button = (ToolStripButton)e.Item;

            if (button.CheckOnClick)
            {
                if (button.Checked || button.Pressed)
                {
                    ControlPaint.DrawBorder3D(e.Graphics, e.Item.ContentRectangle,
                        Border3DStyle.SunkenInner);
                }
            }
        }

        protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderSplitButtonBackground(e);

            ToolStripSplitButton button = e.Item as ToolStripSplitButton;

            // Draws a down arrow inside the drop-down section of the split button, on top of the
            // base background.
            DrawArrow(new ToolStripArrowRenderEventArgs(e.Graphics, button,
               button.DropDownButtonBounds, SystemColors.ControlText, ArrowDirection.Down));
        }
    }
}
