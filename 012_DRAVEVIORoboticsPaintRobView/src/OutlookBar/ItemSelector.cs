/*
 * Pop-up panel that lists the visible items of one Outlookbar group. ShowItems replaces the
 * children with the group's non-hidden items. It then sets the height from the items' summed
 * heights, clamped to the bar's bottom, and the width from the widest caption. Finally it brings
 * the panel to front and shows it. The sizing steps read m_CurrentGroup, so ShowItems sets it
 * first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.OutlookBar
{
	public class ItemSelector : UserControl
	{
		private OutlookbarGroup m_CurrentGroup;

		public ItemSelector()
		{
			InitializeComponent();
			AutoScroll = true;

		}
		delegate void AddItemDelegate(Control ctrl);

		public void ShowItems(OutlookbarGroup group)
		{
			m_CurrentGroup = group;
			Controls.Clear();

			foreach (var item in group.Items)
			{
				if(!item.Hidden)
					AddItem(item);
			}
			AdjustItemSelectorHeight();
			SetRequiredWidth();
			BringToFront();
			Show();
		}

		private void AddItem(Control ctrl)
		{
			if (InvokeRequired)
			{
				// Off the UI thread the add is queued and returns at once, so the sizing in
				// ShowItems can run before the item arrives.
				BeginInvoke(new AddItemDelegate(AddItem), new object[] {ctrl});
				return;
			}

			int i = 0;
			for (i = 0; i < Controls.Count; i++)
			{
				// Inserts before the first child whose name is not greater. Example: adding "B" to
				// children "C","A" stops at i=1, giving C, B, A.
				if (ctrl.Name.CompareTo(Controls[i].Name) >= 0)
					break;
			}
			Controls.Add(ctrl);
			Controls.SetChildIndex(ctrl, i);
		}

		private void AdjustItemSelectorHeight()
		{
			int maxbottom = m_CurrentGroup.m_Outlookbar.Bottom;
			int newheight = 0;
			foreach (Control ctrl in Controls)
			{
				newheight += ctrl.Height;
			}
			int curtop = Top;
			// Example: Top 300, items 250 high, bar bottom 500 gives an overflow of 50, so Top
			// moves to 250. Top is then floored at 0.
			if (curtop + newheight > maxbottom)
			{
				int dif = curtop + newheight - maxbottom;
				curtop -= dif;
				if (newheight > maxbottom) newheight = maxbottom;
			}
			if (curtop < 0) curtop = 0;
			Top = curtop;
			Height = newheight;

		}
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScroll = true;
			Name = "ItemSelector";
			Size = new Size(334, 98);
			ResumeLayout(false);
		}

		private void SetRequiredWidth()
		{
			int reqWidth = 100;
			if (m_CurrentGroup != null)
			{
				foreach (var item in m_CurrentGroup.Items)
				{
					// Hidden items are measured too. Each caption gets 100 px of extra width, and
					// the minimum width is 100.
					int textwidth = (int)CreateGraphics().MeasureString(item.m_Plugin.AppCaption, item.Font).Width;
					int reqitemwidth = textwidth + 100;
					if (reqitemwidth > reqWidth)
						reqWidth = reqitemwidth;
				}
			}
			Width = reqWidth;
		}
	}//class ItemSelector
}
