/*
 * A WinForms control that shows, read-only, the RAPID text of the controller's current program and
 * marks the selected instruction. SetController subscribes to the controller's ModelUpdated event,
 * and only new, open and selected program updates reload the text. The editor changes are queued
 * through BeginInvokeCheckDisposed rather than made inside the event handler. SetController must
 * be called before any update can reach the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controls.Editor;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class ModuleTextViewer : UserControl
	{
		/// <summary>
		/// Refreshed from the controller on every handled update, so it always names the most
		/// recently shown program.
		/// </summary>
		private RapidProgram _rapidProgram;
		private DrawableController _controller;
		private IContainer components;
		private EditorView editorView;

		public ModuleTextViewer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The handler reads _controller, so this must run before the controller raises updates;
		/// each call adds one more subscription.
		/// </summary>
		internal void SetController(DrawableController controller) {
			_controller = controller;
			_controller.ModelUpdated += new EventHandler<DrawableControllerEventArgs>(_controller_ModelUpdated);
		}

		void _controller_ModelUpdated(object sender, DrawableControllerEventArgs e) {
			// All other reasons are ignored and leave the shown text and marking unchanged.
			if (e.Reason == DrawableControllerReason.ProgramNew || e.Reason == DrawableControllerReason.ProgramOpen || e.Reason == DrawableControllerReason.ProgramSelected) {
				RapidProgram_Update();
			}
		}
		

		private void RapidProgram_Update() {
			_rapidProgram = _controller.RapidProgram;
			// A program without a document leaves the editor showing whatever it had before.
			if (_rapidProgram.Document != null) {
				if (_rapidProgram.Document.Lines > 0) {
					editorView.Show();
					
					// Selections are checked in a fixed priority: move instructions, then brush
					// events, then dispense instructions, and only the first item of the winning
					// kind is used. For example, with two moves and one brush event selected, the
					// first move is marked.
					Rapid.Instruction instruction = null;
					if (_rapidProgram.SelectedStatus.SelectedMoveInstructions.Any()) {
						instruction = _rapidProgram.SelectedStatus.SelectedMoveInstructions.FirstOrDefault().Instruction;
					} else if (_rapidProgram.SelectedStatus.SelectedBrushEvents.Any()) {
						instruction = _rapidProgram.SelectedStatus.SelectedBrushEvents.FirstOrDefault().BrushInstruction;
					} else if (_rapidProgram.SelectedStatus.SelectedDispenseInstructions.Any()) {
						instruction = _rapidProgram.SelectedStatus.SelectedDispenseInstructions.FirstOrDefault().Instruction;
					}

					if (instruction != null) {
						DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Extensions.BeginInvokeCheckDisposed(this, () =>
						{
							editorView.Document = instruction.Document; // The instruction's own module, not always the one shown.
							//For some reason this 2-way traversal is necessary the first time.
							editorView.SelectInstruction(instruction);
							editorView.SelectInstruction(instruction);
						});
					} else {
						DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Extensions.BeginInvokeCheckDisposed(this, () =>
						{
							editorView.Document = _rapidProgram.Document; //To force refresh
							editorView.SelectLine(-1); //Clear selected marking in editor view!
						});
					}

				} else {
					// An empty document is still assigned so old text disappears, but Show() is
					// not called on this path.
					DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Extensions.BeginInvokeCheckDisposed(this, () =>
					{
						editorView.Document = _rapidProgram.Document; //To force refresh
					});
				}
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds an empty, parsing, read-only editor with line numbers and outlining that fills
		/// the control.
		/// </summary>
		private void InitializeComponent() {
			Document document = new Document();
			this.editorView = new EditorView();
			this.SuspendLayout();
			// 
			// editorView
			// 
			this.editorView.Dock = DockStyle.Fill;
			document.Parsing = true;
			document.Text = "";
			this.editorView.Document = document;
			this.editorView.DoOutlining = true;
			this.editorView.FontSize = 10F;
			this.editorView.LineNumbers = true;
			this.editorView.Location = new Point(0, 0);
			this.editorView.Name = "editorView";
			this.editorView.ReadOnly = true;
			this.editorView.Size = new Size(489, 96);
			this.editorView.TabIndex = 0;
			this.editorView.TabStop = false;
			this.editorView.Text = "EditorView";
			// 
			// ModuleTextViewer
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScroll = true;
			this.Controls.Add(this.editorView);
			this.Name = "ModuleTextViewer";
			this.Size = new Size(489, 96);
			this.ResumeLayout(false);
		}
	}
}
