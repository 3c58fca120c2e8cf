/*
 * Provides the editor window and its helpers. FrmMain hosts an EditorView filling the client area,
 * loads a module into the view's Document at startup and from File > Open, and lets the Outlining
 * menu item toggle the view's outlining. IntellisenseListBox shows the string form of each entry
 * of its own ArrayList, rebuilt only when RefreshList is called. ToolTip is a custom control that
 * sizes and paints a string split by the 0x8 character into runs that alternate between a regular
 * and a bold Tahoma font. EntryPoint starts the message loop with FrmMain.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Paint.Controls.Editor
{
    #region Editor Form
    public class FrmMain : System.Windows.Forms.Form
    {
        public FrmMain()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            MouseWheel += new MouseEventHandler(frmMain_MouseWheel);
            // Runs after InitializeComponent so that the editor and its designer-built Document
            // exist. Loading here replaces the placeholder text the designer gave that Document.
            editor.Document.Load("D:\\m1.mod");
        }

        private void frmMain_MouseWheel(object sender, MouseEventArgs e)
        {
        }

        #region Methods

        #region Windows Event Handling

        private void frmMain_Load(object sender, EventArgs e)
        {

        }


        #endregion

        #endregion

        #region Windows Form Designer generated code

        private MainMenu mainMenu;
        private MenuItem menuFile;
        private MenuItem menuFileOpen;
        private MenuItem menuItem1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.StatusStrip statusStrip;
        private EditorView editor;

        #region "Common Methods"

        public static string ApplicationDirectory()
        {
            return "";
        }

        #endregion
        #region " Event Handling"


        private void menuFileOpen_Click(object sender, System.EventArgs e)
        {
            // declare a file dialog to be used to pop up when opening the file.
            OpenFileDialog ofd = new OpenFileDialog();

            // set the filter of the file dialog so that the user will only see rapid program files.
            ofd.Filter = " \"Rapid files (*.prg;*.mod;*.sys)|*.prg;*.mod;*.sys|All files (*.*)|*.*\"";

            // if result is ok (not canceled)
            if (ofd.ShowDialog() != DialogResult.OK)
                return;

            editor.Document.Load(ofd.FileName);
            // Load changes the Document but not the control, so the view is invalidated to repaint
            // with the new text.
            editor.Invalidate();

        }

        private void frmMain_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void editor_OnCursorPositionChanged(int Row, int Column)
        {


        }


        private void menuItem1_Click(object sender, EventArgs e)
        {
            // Each click flips the current setting; the designer starts it as true.
            editor.DoOutlining = !editor.DoOutlining;
        }
        #endregion
        /// <summary>
        /// Builds the menu, status strip and editor. The editor gets a parsing Document holding two
        /// blank lines, which the constructor then replaces by loading a file. The form is given
        /// the menu and the key and load handlers.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DRAVEVIO.Robotics.Paint.Rapid.Document document1 = new DRAVEVIO.Robotics.Paint.Rapid.Document();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuFileOpen = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.editor = new EditorView();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileOpen,
            this.menuItem1});
            this.menuFile.Text = "&File";
            // 
            // menuFileOpen
            // 
            this.menuFileOpen.Index = 0;
            this.menuFileOpen.Text = "&Open...\tCtrl+O";
            this.menuFileOpen.Click += new System.EventHandler(this.menuFileOpen_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 1;
            this.menuItem1.Text = "Outlining";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Location = new System.Drawing.Point(0, 0);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(200, 22);
            this.statusStrip.TabIndex = 0;
            // 
            // editor
            // 
            this.editor.Dock = System.Windows.Forms.DockStyle.Fill;
            document1.Parsing = true;
            document1.Text = "\r\n\r\n";
            this.editor.Document = document1;
            this.editor.DoOutlining = true;
            this.editor.FontSize = 10F;
            this.editor.LineNumbers = true;
            this.editor.Location = new System.Drawing.Point(0, 0);
            this.editor.Name = "editor";
            this.editor.Size = new System.Drawing.Size(320, 146);
            this.editor.TabIndex = 0;
            this.editor.Text = "Editor";
            // 
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(320, 146);
            this.Controls.Add(this.editor);
            this.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.Menu = this.mainMenu;
            this.Name = "FrmMain";
            this.Text = "Editor";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmMain_KeyPress);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
    #endregion
    #region Intellisense List box
    internal class IntellisenseListBox : ListBox
    {
        /// <summary>
        /// Filled by callers through IntellisenseList; the visible Items change only when
        /// RefreshList copies them over.
        /// </summary>
        ArrayList m_IntellisenseList;
        public ArrayList IntellisenseList
        {
            get { return m_IntellisenseList; }
        }

        public IntellisenseListBox()
        {
            m_IntellisenseList = new ArrayList();
        }


        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
        // Refresh List
        public void RefreshList()
        {
            // Cleared first so that repeated refreshes replace the entries instead of appending
            // duplicates.
            Items.Clear();
            foreach (Object o in m_IntellisenseList)
                Items.Add(o.ToString());
        }
    }
    #endregion

    #region Entry Point
    static class EntryPoint
    {
        /// <summary>
        /// Windows Forms and common dialogs such as OpenFileDialog need a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            
            
            Application.Run(new FrmMain());
            
        }
    }
    #endregion
    #region ToolTip extension to allow mixed fonts

    // Implementation of a custom tolltip.
    // Implementation based on a structured string to pass in forman of
    // normal string then a delimmiter (0x8) then a bold string then the
    // same delimmiter to change styles again.

    internal class ToolTip : Control
    {
        /// <summary>
        /// One pixel of border, reserved on both the left and right edges and on the top and
        /// bottom.
        /// </summary>
        const int m_nBorder = 1;

        Font m_Font;
        Font m_FontBold;


        public ToolTip()
            : base()
        {
            m_Font = new Font("Tahoma", 8.0f, FontStyle.Regular);
            m_FontBold = new Font("Tahoma", 8.0f, FontStyle.Bold);
            TextChanged += new EventHandler(ToolTip_TextChanged);
        }

        /// <summary>
        /// Resizes the control whenever Text changes, so Show gets the right size just by assigning
        /// the text.
        /// </summary>
        void ToolTip_TextChanged(object sender, EventArgs e)
        {
            string s;
            string strTemp;

            int idx;
            bool bBold = false;

            int nWidth = m_nBorder;     // Allow space for border

            Graphics g = CreateGraphics();
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // CALCULATE THE WIDTH
            strTemp = Text;
            // Each pass takes text up to the next 0x8 and measures it in the current font. For
            // example, "a", 0x8, "b", 0x8, "c" gives "a" regular, "b" bold, "c" regular. The width
            // is 1 plus the rounded-up width of each run plus 1.
            while (strTemp.Length > 0)
            {
                idx = strTemp.IndexOf((char)0x8);
                if (idx != -1)
                {
                    s = strTemp.Substring(0, idx);
                    strTemp = strTemp.Substring(idx + 1);
                }
                else
                {
                    s = strTemp;
                    strTemp = string.Empty;
                }

                if (s.Length > 0)
                {
                    if (bBold)
                    {
                        nWidth += (int)Math.Ceiling(g.MeasureString(s, m_FontBold).Width);
                    }
                    else
                    {
                        nWidth += (int)Math.Ceiling(g.MeasureString(s, m_Font).Width);
                    }
                }

                // The font toggles only when a delimiter was consumed. Two adjacent delimiters
                // give an empty run that is not measured but still flips the style twice.
                if (idx != -1) { bBold = !bBold; }
            }
            Width = nWidth + m_nBorder;
            // The bold font measuring "|g" covers both a tall stroke and a descender, so the
            // height fits either font.
            Height = (int)Math.Ceiling(g.MeasureString("|g", m_FontBold).Height) + 2 * m_nBorder;

            g.Dispose();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            string s;
            string strTemp;

            int idx;
            bool bBold = false;

            int nWidth = m_nBorder;     // Allow space for border
            Rectangle rect = ClientRectangle;
            // DrawRectangle draws one pixel past the given width and height, so shrinking the
            // rectangle keeps the outline inside the client area.
            rect.Width = rect.Width - m_nBorder;
            rect.Height = rect.Height - m_nBorder;


            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            e.Graphics.Clear(Color.LightGoldenrodYellow);
            e.Graphics.DrawRectangle(new Pen(Color.Black), rect);

            // PAINT THE TEXT
            strTemp = Text;
            while (strTemp.Length > 0)
            {
                idx = strTemp.IndexOf((char)0x8);
                if (idx != -1)
                {
                    s = strTemp.Substring(0, idx);
                    strTemp = strTemp.Substring(idx + 1);
                }
                else
                {
                    s = strTemp;
                    strTemp = string.Empty;
                }

                if (s.Length > 0)
                {
                    if (bBold)
                    {
                        e.Graphics.DrawString(s, m_FontBold, new SolidBrush(Color.Black), nWidth, m_nBorder);
                        // Paint advances by the truncated width, while sizing uses the rounded-up
                        // width. The drawn runs can therefore end a few pixels short of the
                        // measured right edge.
                        nWidth += (int)e.Graphics.MeasureString(s, m_FontBold).Width;
                    }
                    else
                    {
                        e.Graphics.DrawString(s, m_Font, new SolidBrush(Color.Black), nWidth, m_nBorder);
                        nWidth += (int)e.Graphics.MeasureString(s, m_Font).Width;
                    }
                }
                if (idx != -1) { bBold = !bBold; }
            }
            base.OnPaint(e);
        }

        public void Show(string text, Control parent, Point position)
        {
            // Setting Text raises TextChanged, which resizes the control before it is placed and
            // shown.
            Text = text;
            BringToFront();
            this.Left = position.X;
            this.Top = position.Y;
            this.Show();
            Invalidate();
            // The containing control is repainted too.
            Parent.Invalidate();
        }

        public void Hide(Control parent)
        {
            this.Hide();
        }
    }
    #endregion
}
