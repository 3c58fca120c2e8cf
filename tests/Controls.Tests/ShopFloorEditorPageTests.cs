using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using Moq;
using Xunit;

namespace Controls.Tests
{
    /// <summary>The Shop Floor Editor plug-in page (091) over a machine whose replica holds a made module.</summary>
    public class ShopFloorEditorPageTests
    {
        const string Module = "MODULE sfe2\r\n   CONST robtarget p1 := [[100,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "   PERS beaddata bd1 := [\"b\",10,20];\r\n   CONST speeddata vFast := [500,500,5000,1000];\r\n   PROC path1()\r\n      MoveL p1, v800, z10, tGun;\r\n" +
            "      PrepareBeadD1 bd1 \\PrePressure:=2 \\NeedleNo:=1;\r\n      SetBrush 3 \\X:=150;\r\n      PrepareBeadD2 bd1 \\PrePressure:=2;\r\n      MoveL [[300,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]], v800, z10, tGun;\r\n   ENDPROC\r\nENDMODULE";

        /// <summary>A second module beside sfe2.mod: four brush events, the first with a trigger value of three decimals, one without a trigger, the last with a constant's name.</summary>
        const string Trig = "MODULE trig\r\n   CONST num xOff := 100;\r\n   PROC path2()\r\n      MoveL [[0,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]], v800, z10, tGun;\r\n" +
            "      SetBrush 2 \\X:=12.345;\r\n      SetBrush 4 \\X:=50;\r\n      SetBrush 5;\r\n      SetBrush 6 \\X:=xOff;\r\n      MoveL [[300,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]], v800, z10, tGun;\r\n   ENDPROC\r\nENDMODULE";

        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        static void Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>Selects the module's second move instruction (inline target) and returns the move view's speed box.</summary>
        static ComboBox SelectSecondMove(ShopFloorEditorForm page, RapidProgram program)
        {
            page.Controller.SelectionComponent.MoveInstructionSelectCommand(program.GetMoveInstructions().Last(), SelectionComponent.SelectCommand.Select);
            Application.DoEvents();
            return Field<ComboBox>(page.MoveInstructionView, "cbSpeed");
        }

        /// <summary>Opens trig.mod of the machine's replica, which makes it the active program.</summary>
        static RapidProgram OpenTrig(ShopFloorEditorForm page) =>
            page.OpenProgram(RobView.API.PlantStructure.Selector.ShowMachineSelector(null).Selected.Controller.Replica.GetFile("/programs/trig.mod"));

        /// <summary>
        /// The page over the selected machine, whose replica (096) caches a local folder holding
        /// programs/sfe2.mod; the test gets the page, that module's path on disk and its replica file.
        /// </summary>
        static void WithPage(AccessLevel access, Action<ShopFloorEditorForm, string, IFile> test)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sfe-" + Guid.NewGuid().ToString("N"))).FullName;
            string module = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "remote", "programs")).FullName, "sfe2.mod");
            File.WriteAllText(module, Module);
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(module), "trig.mod"), Trig);
            var machine = new Mock<IMachine> { DefaultValue = DefaultValue.Mock };
            var host = new Mock<IRobView> { DefaultValue = DefaultValue.Mock };
            host.Setup(h => h.DataPath).Returns(dir);
            host.Setup(h => h.UAS.GetAccessLevel(It.IsAny<IPlugin>(), It.IsAny<string>())).Returns(access);
            host.Setup(h => h.PlantStructure.Selector.ShowMachineSelector(It.IsAny<object>()).Selected).Returns(machine.Object);
            IRobView previous = RobView.API;
            RobView.API = host.Object;
            IReplica replica = RobViewReplicaFactory.CreateReplica(new LocalFileService(Path.Combine(dir, "remote")), machine.Object,
                "sfe@" + Guid.NewGuid().ToString("N"), ReplicatorElement.Controller, Path.Combine(dir, "replica"));
            machine.Setup(m => m.Controller.Replica).Returns(replica);
            try
            {
                using (var online = new ManualResetEvent(false))
                {
                    replica.CacheUpdateComplete += (s, e) => online.Set();
                    replica.SetFileServiceState(FileServiceState.Online);
                    Assert.True(online.WaitOne(30000));
                }
                using (var page = new ShopFloorEditorForm())
                {
                    // Inited as the host inits it: OnPluginInit on a pool thread, then shown.
                    page.InitPlugin();
                    page.Show();
                    for (int i = 0; i < 500 && (page.IsInitializing || !page.Controls.OfType<ModuleTextViewer>().Any()); i++)
                    {
                        Thread.Sleep(10);
                        Application.DoEvents();
                    }
                    test(page, module, machine.Object.Controller.Replica.GetFile("/programs/sfe2.mod"));
                }
            }
            finally
            {
                RobViewReplicaFactory.DeleteReplica(replica);
                RobView.API = previous;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LoaderFindsTheEditorAndItsPageEditsAndSavesAModuleOfTheMachine()
        {
            Assert.True(typeof(ShopFloorEditorForm).IsSubclassOf(typeof(PluginBase)));
            Assert.Single(typeof(ShopFloorEditorForm).GetCustomAttributes(typeof(PluginInfo), true));
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                Assert.True(ShopFloorEditorForm.UAS_EditMotionPath && ShopFloorEditorForm.UAS_EditProcessData);
                Assert.True(page.btnOpen.Enabled);
                RapidProgram program = page.OpenProgram(file);
                Assert.Same(program, page.Controller.RapidProgram);
                Assert.Equal("p1", program.GetRobTargets().First().Name);
                Assert.Equal(new[] { "bd1" }, program.BeadData);
                Assert.True(page.btnSave.Enabled);

                // Selecting a move instruction fills the move view; a speed picked there is an undoable edit.
                ComboBox speed = SelectSecondMove(page, program);
                Assert.Equal("v800", speed.SelectedItem);
                Assert.True(speed.Enabled);
                speed.SelectedItem = "vFast";
                page.MoveInstructionView.GetType().GetMethod("cbSpeeds_SelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(page.MoveInstructionView, new object[] { speed, EventArgs.Empty });
                Assert.True(page.btnUndo.Enabled);
                Assert.True(page.SaveProgram(program));
                Assert.Contains("0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]], vFast, z10", File.ReadAllText(module));
                page.Controller.Undo();
                Assert.True(page.btnRedo.Enabled);
                Assert.Contains("]], v800, z10", program.Document.Text);
            });
        }

        [Fact]
        public void PageInitedAsTheHostDoesMakesItsTextViewOnItsUiThreadAndShowsTheOpenedModule()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                // The module tree (WPF) is made after the text view on the same thread; WPF does not run here.
                Assert.False(page.IsInitializing);
                ModuleTextViewer text = page.Controls.OfType<ModuleTextViewer>().Single();
                Assert.False(text.InvokeRequired);
                RapidProgram program = page.OpenProgram(file);
                Application.DoEvents();
                Assert.Same(program.Document, Field<DRAVEVIO.Robotics.Paint.Controls.Editor.EditorView>(text, "editorView").Document);
            });
        }

        [Fact]
        public void SettingsOpenOnAFreshDataFolderAndWhatTheySaveIsReadBack()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                // What Settings... binds (the dialog itself is WPF) and what its OK saves.
                var settings = new SettingsDialogViewModel(page.Settings, page.RobotMotionData);
                Assert.Equal(20, settings.BrushColorVmList.Count);
                Assert.Empty(settings.UserMotionDataVm.SpeedData);
                Assert.Empty(settings.UserMoveInstructionVmList);
                settings.UserMotionDataVm.SpeedData.Add("vUser");
                page.Settings.SaveUserMotionData(settings.UserMotionDataVm.GetMotionData());
                var again = new SettingsDialogViewModel(new ShopFloorEditorSettings(page.PluginDataPath), page.RobotMotionData);
                Assert.Equal("Maroon", again.BrushColorVmList.First().Color);
                Assert.Equal(20, again.BrushColorVmList.Count);
                Assert.Equal(new[] { "vUser" }, again.UserMotionDataVm.SpeedData);
            });
        }

        [Fact]
        public void AMovesZoneAndSpeedArePickedFromThePredefinedOnesAndSaved()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = page.OpenProgram(file);
                SelectSecondMove(page, program);
                ComboBox zone = Field<ComboBox>(page.MoveInstructionView, "cbZone");
                Assert.Equal("z10", zone.SelectedItem);
                Assert.Contains("z50", zone.Items.Cast<string>());
                zone.SelectedItem = "fine";
                page.MoveInstructionView.GetType().GetMethod("cbZone_SelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(page.MoveInstructionView, new object[] { zone, EventArgs.Empty });
                ComboBox speed = SelectSecondMove(page, program);
                Assert.Equal(new[] { "vFast", "v100", "v500", "v1000", "v800" }, speed.Items.Cast<string>());
                speed.SelectedItem = "v100";
                page.MoveInstructionView.GetType().GetMethod("cbSpeeds_SelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(page.MoveInstructionView, new object[] { speed, EventArgs.Empty });
                Assert.True(page.SaveProgram(program));
                Assert.Contains("]], v100, fine, tGun;", File.ReadAllText(module));
            });
        }

        [Fact]
        public void ADispenseInstructionFillsTheDispenseViewWhoseEditIsSavedUndoneAndRedone()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = page.OpenProgram(file);
                Assert.Equal(new[] { "PrepareBeadD1", "PrepareBeadD2" }, program.GetDispenseInstructions().Select(d => d.Instruction.Name));
                page.Controller.SelectionComponent.DispenseInstructionSelectCommand(program.GetDispenseInstructions().First(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                DispenseInstructionView view = page.DispenseInstructionView;
                Assert.Equal("bd1", Field<ComboBox>(view, "cbBead").SelectedItem);
                Assert.Equal("2", Field<TextBox>(view, "tbPrePressure").Text);
                TextBox needle = Field<TextBox>(view, "tbNeedleNo");
                Assert.Equal("1", needle.Text);
                needle.Text = "3";
                view.GetType().GetMethod("UpdateAdditionalArg", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { needle });
                Assert.True(page.SaveProgram(program));
                Assert.Contains("PrepareBeadD1 bd1 \\PrePressure:=2 \\NeedleNo:=3;", File.ReadAllText(module));
                page.Controller.Undo();
                Assert.Contains("PrepareBeadD1 bd1 \\PrePressure:=2 \\NeedleNo:=1;", program.Document.Text);
                page.Controller.Redo();
                Assert.Contains("PrepareBeadD1 bd1 \\PrePressure:=2 \\NeedleNo:=3;", program.Document.Text);

                // Both selected: the multiple dispense view shows their common bead and pre-pressure.
                page.Controller.SelectionComponent.DispenseInstructionSelectCommand(program.GetDispenseInstructions().First(), SelectionComponent.SelectCommand.Select);
                page.Controller.SelectionComponent.DispenseInstructionSelectCommand(program.GetDispenseInstructions().Last(), SelectionComponent.SelectCommand.CtrlSelect);
                Application.DoEvents();
                Assert.Equal("bd1", Field<ComboBox>(page.MultipleDispenseInstructionsView, "cbBead").SelectedItem);
                Assert.Equal("2", Field<TextBox>(page.MultipleDispenseInstructionsView, "tbPrePressure").Text);
            });
        }

        [Fact]
        public void SelectingSeveralMovesFillsTheMultipleMoveViewWhoseSpeedIsWrittenToAllOfThem()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = page.OpenProgram(file);
                page.Controller.SelectionComponent.MoveInstructionSelectCommand(program.GetMoveInstructions().First(), SelectionComponent.SelectCommand.Select);
                page.Controller.SelectionComponent.MoveInstructionSelectCommand(program.GetMoveInstructions().Last(), SelectionComponent.SelectCommand.CtrlSelect);
                Application.DoEvents();
                MultipleMoveInstructionsView view = page.MultipleMoveInstructionsView;
                Assert.True(Field<GroupBox>(view, "gbMMoveInstructions").Visible);
                Assert.Equal("p1, ", Field<TextBox>(view, "tbNames").Text.Substring(0, 4));
                ComboBox speed = Field<ComboBox>(view, "cbSpeed");
                Assert.Equal("v800", speed.SelectedItem);
                Assert.True(page.Tool.Visible);
                speed.SelectedItem = "vFast";
                view.GetType().GetMethod("cbSpeeds_SelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { speed, EventArgs.Empty });
                Assert.True(page.SaveProgram(program));
                Assert.Equal(2, File.ReadAllText(module).Split(new[] { "vFast, z10" }, StringSplitOptions.None).Length - 1);
                page.Controller.Undo();
                Assert.Equal(2, program.GetMoveInstructions().Count(m => m.TcpSpeed == "v800"));
            });
        }

        [Fact]
        public void SelectingABrushEventFillsTheBrushViewWhereItsTriggerIsMovedAndSaved()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = page.OpenProgram(file);
                page.Controller.SelectionComponent.SetBrushSelectCommand(program.GetDrawableBrushComponents().Single(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                TextBox position = Field<TextBox>(page.SetBrushInstructionView, "tbPosition");
                Assert.Equal("150", position.Text);
                Assert.Equal("3", Field<TextBox>(page.SetBrushInstructionView, "tbBrushNumber").Text);
                position.Text = "200";
                page.SetBrushInstructionView.GetType().GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page.SetBrushInstructionView, null);
                Assert.True(page.SaveProgram(program));
                Assert.Contains("SetBrush 3 \\X:=200;", File.ReadAllText(module));
                page.Controller.Undo();
                Assert.Contains("SetBrush 3 \\X:=150;", program.Document.Text);
            });
        }

        [Fact]
        public void TheDispenseAndSetBrushViewsShowAtThePanelsTopAndWriteTwoEditsInARow()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = page.OpenProgram(file);
                page.Controller.SelectionComponent.DispenseInstructionSelectCommand(program.GetDispenseInstructions().First(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                Assert.Equal(0, page.DispenseInstructionView.Top);
                foreach (var edit in new[] { Tuple.Create("tbNeedleNo", "3"), Tuple.Create("tbFilterNo", "5") })
                {
                    TextBox box = Field<TextBox>(page.DispenseInstructionView, edit.Item1);
                    box.Text = edit.Item2;
                    Call(page.DispenseInstructionView, "UpdateAdditionalArg", box);
                    Application.DoEvents();
                }
                Assert.Contains("PrepareBeadD1 bd1 \\PrePressure:=2 \\NeedleNo:=3\\FilterNo:=5;", program.Document.Text);

                page.Controller.SelectionComponent.SetBrushSelectCommand(program.GetDrawableBrushComponents().Single(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                Assert.Equal(0, page.SetBrushInstructionView.Top);
                foreach (string x in new[] { "200", "250" })
                {
                    Field<TextBox>(page.SetBrushInstructionView, "tbPosition").Text = x;
                    Call(page.SetBrushInstructionView, "UpdatePosition");
                    Application.DoEvents();
                }
                Assert.Contains("SetBrush 3 \\X:=250;", program.Document.Text);
            });
        }

        [Fact]
        public void UndoOfAllEditsThenRedoOfAllGivesTheEditedTextAgain()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = page.OpenProgram(file);
                string original = program.Document.Text;
                page.Controller.Execute(new SetTrigPlaneCommand(program.GetDrawableBrushComponents().Single(), program, 200));
                page.Controller.Execute(new SetBrushNumberCommand(program.GetDrawableBrushComponents().Single(), program, 4));
                page.Controller.Execute(new CompoundCommand(program.GetDispenseInstructions().Select(d => (Command)new SetDispenseInstrOptionalArgCommand(d, program, "PrePressure", "4")).ToList()));
                page.Controller.Execute(new CompoundCommand(program.GetMoveInstructions().Select(m => (Command)new EditSpeedCommand(m, program, "vFast")).ToList()));
                string edited = program.Document.Text;
                Assert.Contains("SetBrush 4 \\X:=200;", edited);
                Assert.Contains("PrepareBeadD2 bd1 \\PrePressure:=4;", edited);
                while (page.Controller.Undo()) { }
                Assert.Equal(original, program.Document.Text);
                while (page.Controller.Redo()) { }
                Assert.Equal(edited, program.Document.Text);
                Assert.False(page.btnRedo.Enabled);
            });
        }

        [Fact]
        public void RedoOfATriggerValueWithThreeDecimalsGivesTheEditedLine()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = OpenTrig(page);
                page.Controller.Execute(new SetTrigPlaneCommand(program.GetDrawableBrushComponents().First(), program, 100));
                string edited = program.Document.Text;
                page.Controller.Undo();
                Assert.Contains("SetBrush 2 \\X:=12.345;", program.Document.Text);
                page.Controller.Redo();
                Assert.Equal(edited, program.Document.Text);
            });
        }

        [Fact]
        public void MakingAnotherOpenModuleActiveShowsItsTextWithItsSelectionMarked()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram first = page.OpenProgram(file);
                page.Controller.SelectionComponent.SetBrushSelectCommand(first.GetDrawableBrushComponents().Single(), SelectionComponent.SelectCommand.Select);
                RapidProgram trig = OpenTrig(page);
                Application.DoEvents();
                var text = Field<DRAVEVIO.Robotics.Paint.Controls.Editor.EditorView>(page.Controls.OfType<ModuleTextViewer>().Single(), "editorView");
                Assert.Same(trig.Document, text.Document);
                page.Controller.ActivateRapidProgram(first);
                Application.DoEvents();
                Assert.Same(first.Document, text.Document);
                Assert.Equal("SetBrush 3 \\X:=150;", first.Document.GetText(text.Selection));
            });
        }

        [Fact]
        public void AValuePendingWhenAnotherModuleIsMadeActiveIsWrittenToItsOwnModuleAndShownBackOnIt()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram first = page.OpenProgram(file);
                RapidProgram trig = OpenTrig(page);
                page.Controller.ActivateRapidProgram(first);
                page.Controller.SelectionComponent.SetBrushSelectCommand(first.GetDrawableBrushComponents().Single(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                TextBox position = Field<TextBox>(page.SetBrushInstructionView, "tbPosition");
                position.Text = "175"; // typed without Return
                page.Controller.ActivateRapidProgram(trig);
                Application.DoEvents();
                Assert.Contains("SetBrush 3 \\X:=175;", first.Document.Text);

                // A number pending in the multiple view over two of trig.mod's events, then sfe2 active again.
                page.Controller.SelectionComponent.SetBrushSelectCommand(trig.GetDrawableBrushComponents().First(), SelectionComponent.SelectCommand.Select);
                page.Controller.SelectionComponent.SetBrushSelectCommand(trig.GetDrawableBrushComponents().Last(), SelectionComponent.SelectCommand.CtrlSelect);
                Application.DoEvents();
                TextBox number = Field<TextBox>(page.MultipleSetBrushInstructionsView, "tbBrushNumber");
                number.Text = "5";
                page.Controller.ActivateRapidProgram(first);
                Application.DoEvents();
                Assert.Equal("175", position.Text);
                Assert.Contains("SetBrush 5 \\X:=xOff;", trig.Document.Text);
                page.Controller.ActivateRapidProgram(trig);
                Application.DoEvents();
                Assert.Equal("5", number.Text);
            });
        }

        [Fact]
        public void UndoAfterEditingATriggerGivenAsANameGivesTheNameBack()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = OpenTrig(page);
                page.Controller.Execute(new SetTrigPlaneCommand(program.GetDrawableBrushComponents().Last(), program, 400));
                Assert.Contains("SetBrush 6 \\X:=400;", program.Document.Text);
                page.Controller.Undo();
                Assert.Contains("SetBrush 6 \\X:=xOff;", program.Document.Text);
            });
        }

        [Fact]
        public void TargetEditsUndoneAndRedoneWhileAnotherModuleIsActiveRebuildTheirOwnModuleAndShowBackOnIt()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram first = page.OpenProgram(file);
                RapidProgram trig = OpenTrig(page);
                page.Controller.ActivateRapidProgram(first);
                string original = first.Document.Text;
                SelectSecondMove(page, first);
                TextBox x = Field<TextBox>(page.MoveInstructionView, "tbX");
                x.Text = "350";
                Call(page.MoveInstructionView, "tbPosition_KeyDown", x, new KeyEventArgs(Keys.Enter));
                TextBox z = Field<TextBox>(page.MoveInstructionView, "tbOrientationZ");
                z.Text = "45";
                Call(page.MoveInstructionView, "tbOrientation_KeyDown", z, new KeyEventArgs(Keys.Enter));
                page.Controller.Execute(new EditSpeedCommand(first.GetMoveInstructions().Last(), first, "vFast"));
                page.Controller.Execute(new EditZoneCommand(first.GetMoveInstructions().Last(), first, "fine"));
                page.Controller.Execute(new RenameRobTargetCommand(first.GetRobTargets().First(), first, "p9"));
                string edited = first.Document.Text;
                Assert.Contains("MoveL [[350,0,0],[0.92388,0,0,0.382683],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]], vFast, fine", edited);

                page.Controller.ActivateRapidProgram(trig);
                while (page.Controller.Undo()) { }
                Assert.Equal(original, first.Document.Text);
                MoveInstruction move = first.GetMoveInstructions().Last();
                Assert.Equal(new[] { "p1", "v800", "z10" }, new[] { first.GetRobTargets().First().Name, move.TcpSpeed, move.ZoneData });
                Assert.Equal(300, move.ToPoint.Position.X);
                page.Controller.ActivateRapidProgram(first);
                Application.DoEvents();
                Assert.Equal("300", x.Text);

                page.Controller.ActivateRapidProgram(trig);
                while (page.Controller.Redo()) { }
                Assert.Equal(edited, first.Document.Text);
                Assert.Equal("p9", first.GetRobTargets().First().Name);
                page.Controller.ActivateRapidProgram(first);
                Application.DoEvents();
                Assert.Equal("350", x.Text);
            });
        }

        [Fact]
        public void ACoordinateOrNameTypedWithoutReturnIsWrittenToItsOwnModuleWhenAnotherIsMadeActive()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram first = page.OpenProgram(file);
                RapidProgram trig = OpenTrig(page);
                string trigText = trig.Document.Text;
                foreach (var typed in new[] { Tuple.Create("tbX", "150"), Tuple.Create("cbName", "p9") })
                {
                    page.Controller.ActivateRapidProgram(first);
                    page.Controller.SelectionComponent.MoveInstructionSelectCommand(first.GetMoveInstructions().First(), SelectionComponent.SelectCommand.Select);
                    Application.DoEvents();
                    Field<Control>(page.MoveInstructionView, typed.Item1).Text = typed.Item2; // typed without Return
                    page.Controller.ActivateRapidProgram(trig);
                }
                Assert.Contains("p9 := [[150,0,0]", first.Document.Text);
                Assert.Contains("MoveL p9, v800", first.Document.Text);
                Assert.Equal(trigText, trig.Document.Text);
            });
        }

        [Fact]
        public void DeletingABrushEventRemovesItsLineAndUndoGivesTheLineBackAsWritten()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram first = page.OpenProgram(file);
                RapidProgram trig = OpenTrig(page);
                foreach (var brush in new[] { Tuple.Create(first, 3, "      SetBrush 3 \\X:=150;\r\n"), Tuple.Create(trig, 5, "      SetBrush 5;\r\n") })
                {
                    RapidProgram program = brush.Item1;
                    string original = program.Document.Text, deleted = original.Replace(brush.Item3, "");
                    page.Controller.ActivateRapidProgram(program);
                    page.Controller.SelectionComponent.SetBrushSelectCommand(program.GetDrawableBrushComponents().Single(b => b.Number == brush.Item2), SelectionComponent.SelectCommand.Select);
                    page.Controller.DeleteBrushEvents();
                    Assert.Equal(deleted, program.Document.Text);
                    page.Controller.Undo();
                    Assert.Equal(original, program.Document.Text);
                    page.Controller.Redo();
                    Assert.Equal(deleted, program.Document.Text);
                    page.Controller.Undo();
                    Assert.Equal(original, program.Document.Text);
                }
            });
        }

        [Fact]
        public void BrushViewsDropTheEventsOfAModuleNoLongerActiveAndShowThemAgainBackOnIt()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram first = page.OpenProgram(file);
                page.Controller.SelectionComponent.SetBrushSelectCommand(first.GetDrawableBrushComponents().Single(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                Assert.True(page.SetBrushInstructionView.Visible);

                // trig.mod made active: the view is cleared, so an axis picked there edits nothing.
                RapidProgram trig = OpenTrig(page);
                Application.DoEvents();
                Assert.False(page.SetBrushInstructionView.Visible);
                string trigText = trig.Document.Text;
                ComboBox axis = Field<ComboBox>(page.SetBrushInstructionView, "cbAxis");
                axis.SelectedItem = Axis.ExtAx;
                Call(page.SetBrushInstructionView, "cbAxis_SelectionChangeCommitted", axis, EventArgs.Empty);
                Assert.Equal(trigText, trig.Document.Text);

                // Both of trig.mod's events in the multiple view, then sfe2 active again.
                page.Controller.SelectionComponent.SetBrushSelectCommand(trig.GetDrawableBrushComponents().First(), SelectionComponent.SelectCommand.Select);
                page.Controller.SelectionComponent.SetBrushSelectCommand(trig.GetDrawableBrushComponents().Last(), SelectionComponent.SelectCommand.CtrlSelect);
                Application.DoEvents();
                Assert.True(page.MultipleSetBrushInstructionsView.Visible);
                page.Controller.ActivateRapidProgram(first);
                Application.DoEvents();
                Assert.False(page.MultipleSetBrushInstructionsView.Visible);

                page.Controller.SelectionComponent.SetBrushSelectCommand(first.GetDrawableBrushComponents().Single(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                Assert.Equal("150", Field<TextBox>(page.SetBrushInstructionView, "tbPosition").Text);
                Field<TextBox>(page.SetBrushInstructionView, "tbPosition").Text = "200";
                Call(page.SetBrushInstructionView, "UpdatePosition");
                Assert.Contains("SetBrush 3 \\X:=200;", first.Document.Text);
            });
        }

        [Fact]
        public void TheDispenseViewDropsTheInstructionOfAModuleNoLongerActiveAndShowsItAgainBackOnIt()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram first = page.OpenProgram(file);
                page.Controller.SelectionComponent.DispenseInstructionSelectCommand(first.GetDispenseInstructions().First(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                Assert.True(page.DispenseInstructionView.Visible);

                OpenTrig(page);
                Application.DoEvents();
                Assert.False(page.DispenseInstructionView.Visible);

                page.Controller.ActivateRapidProgram(first);
                page.Controller.SelectionComponent.DispenseInstructionSelectCommand(first.GetDispenseInstructions().First(), SelectionComponent.SelectCommand.Select);
                Application.DoEvents();
                TextBox needle = Field<TextBox>(page.DispenseInstructionView, "tbNeedleNo");
                Assert.Equal("1", needle.Text);
                needle.Text = "3";
                Call(page.DispenseInstructionView, "UpdateAdditionalArg", needle);
                Assert.Contains("PrepareBeadD1 bd1 \\PrePressure:=2 \\NeedleNo:=3;", first.Document.Text);
            });
        }

        [Fact]
        public void AUserWithoutTheEditorsFunctionsCannotEditOrSave()
        {
            WithPage(AccessLevel.READONLY, (page, module, file) =>
            {
                Assert.False(ShopFloorEditorForm.UAS_EditMotionPath || ShopFloorEditorForm.UAS_EditProcessData);
                ComboBox speed = SelectSecondMove(page, page.OpenProgram(file));
                Assert.Equal("v800", speed.SelectedItem);
                Assert.False(speed.Enabled || page.btnSave.Enabled);
            });
        }

        [Fact]
        public void ModuleTreeEditsOffsetMirrorAndExchangeTheWholeModuleAsOneUndoableCommand()
        {
            WithPage(AccessLevel.FullAccess, (page, module, file) =>
            {
                RapidProgram program = page.OpenProgram(file);
                string original = program.Document.Text;
                page.Controller.OffsetModule(program, 10, 20, 0);
                Assert.Contains("p1 := [[110,20,0]", program.Document.Text);
                Assert.Contains("MoveL [[310,20,0]", program.Document.Text);
                page.Controller.Undo();
                Assert.Equal(original, program.Document.Text);

                page.Controller.MirrorProgram(program, original, program.Document.Modules.First().Range, MirrorPlane.YZ);
                Assert.Contains("p1 := [[-100,0,0],[1,0,0,0]", program.Document.Text);
                Assert.Contains("MoveL [[-300,0,0]", program.Document.Text);
                page.Controller.Undo();

                page.Controller.ExchangeWorkObjectModule("", "wobjCar");
                Assert.Equal(2, program.GetMoveInstructions().Count(m => m.WobjData == "wobjCar"));
                page.Controller.Undo();
                Assert.Equal(original, program.Document.Text);
            });
        }

        [Fact]
        public void BeadDataRecordItemsAreTypedAndGlobalDataIsReadOnly()
        {
            var bead = new BeadData("bd1", "[\"a,b\",10.5,TRUE,[1,2]]", false, true);
            Assert.Equal(new[] { "string", "num", "bool", "num" }, bead.RecordItems.Select(i => i.Type));
            Assert.Equal("[\"a,b\",10.5,TRUE,[1,2]]", bead.ToString());
            Assert.True(BeadData.Create(new DRAVEVIO.Robotics.Paint.Rapid.Document(), "bdGlobal").ReadOnly);
        }
    }
}
