/*
 * Extends a Scintilla editor with fixed display defaults, language selection from file extensions,
 * format detection and error marking. LoadSettings must run first: it writes a default association
 * file when none exists and reads the extension maps that SetLanguageByExtension looks up.
 * Choosing a language scans the text to detect a RAPID module and to infer line endings and tab or
 * space indentation, then raises FormatChanged. AutoFormat re-indents lines from their fold
 * levels, the error methods draw red squiggles with indicator 9, and selecting a whole word boxes
 * its other occurrences with indicator 0. The language name "null" is the no-language state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using ScintillaNET;
using ScintillaNET.Configuration;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    public class ScintillaTextEditor : Scintilla, ICustomTranslation
    {
        /// <summary>
        /// Text length seen at the previous selection change; IsTyping compares against it to tell
        /// a one-character insert from other edits.
        /// </summary>
        private int _previousTextLength;
        /// <summary>
        /// Filled by LoadSettings and read with lowercased extensions that include the dot, as
        /// Path.GetExtension returns them.
        /// </summary>
        private Dictionary<string, string> _associatedLanguages;
        private Dictionary<string, string> _associatedFiles;
        public event EventHandler FormatChanged;

        /// <summary>
        /// The unfocused selection keeps the focused colour, margin 1 toggles marker 0 on click,
        /// indicator 0 is the teal box used for occurrence highlights, and the SQL lexer stays in
        /// place until a language is chosen.
        /// </summary>
        public ScintillaTextEditor()
        {
            Selection.BackColorUnfocused = Selection.BackColor;
            
            Indentation.SmartIndentType = SmartIndent.Simple;
            Whitespace.Mode = WhitespaceMode.VisibleAlways;
            Indentation.UseTabs = true;
            Indentation.TabIndents = false;
            Indentation.IndentWidth = 4;
            Indentation.TabWidth = 4;
            Margins.Margin0.Width = 45;
            Margins.Margin1.AutoToggleMarkerNumber = 0;
            Margins.Margin1.IsClickable = true;
            Margins.Margin2.Width = 16;

            Indicators[0].Style = IndicatorStyle.Box;
            Indicators[0].Color = Color.Teal;
            Whitespace.ForeColor = Color.Gray;

            Styles.BraceBad.Size = 9F;
            Styles.BraceLight.Size = 9F;
            Styles.ControlChar.Size = 9F;
            Styles.Default.BackColor = SystemColors.Window;
            Styles.Default.Size = 9F;
            Styles.IndentGuide.Size = 9F;
            Styles.LastPredefined.Size = 9F;
            Styles.LineNumber.Size = 9F;
            Styles.Max.Size = 9F;

            Lexing.Lexer = Lexer.Sql;
            
            FindReplace.Window.StartPosition = FormStartPosition.CenterParent;

            ConfigurationManager.LoadOrder = ConfigurationLoadOrder.BuiltInUserCustom;
        }
        /// <summary>
        /// Keeps TabIndents the inverse of UseTabs, the same pairing ParseFormat applies.
        /// </summary>
        public bool UseTabs
        {
            get { return Indentation.UseTabs; }
            set
            {
                Indentation.UseTabs = value;
                Indentation.TabIndents = !value;
            }
        }

        public string SettingsPath { get; set; }
        private bool IsRapidModule { get; set; }
        public bool HasText { get { return !string.IsNullOrWhiteSpace(Text); } }

        /// <summary>
        /// Pressing Enter with the caret inside a line's leading whitespace first moves the caret
        /// to the first non-blank character, so the indent stays on the upper line and the text
        /// moves down.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            int currentPos = CurrentPos;
            Line l = Lines.FromPosition(currentPos);
            if (e.KeyCode == Keys.Return && CurrentPos < l.IndentPosition)
            {
                CurrentPos = l.IndentPosition;
            }
            base.OnKeyDown(e);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (!IsTyping())
            {
                HighlightSelection();
            }
            base.OnSelectionChanged(e);
        }

        /// <summary>
        /// Creates the folder if needed and writes the built-in associations, replacing any file at
        /// path; language files are named relative to the settings folder, and an empty File value
        /// names no language file.
        /// </summary>
        private void CreateDefaultSettings(string path)
        {
            string defaultSettings = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<ScintillaNET>
<Config>
<FileAssociations>
<Extension Language=""rapid"" File=""Languages\rapid.xml"">
    .mod .prg .sys
</Extension>
<Extension Language=""ips-config"" File=""Languages\ips-config.xml"">
    .cfg .cpa
</Extension>
<Extension Language=""ips-param"" File=""Languages\ips-param.xml"">
    .par
</Extension>
<Extension Language=""batch"" File="""">
    .bat .cmd
</Extension>
<Extension Language=""xml"" File="""">
    .xml
</Extension>
</FileAssociations>
</Config>
</ScintillaNET>
";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, defaultSettings);
        }
        /// <summary>
        /// Also stores the current length, so the answer is relative to the previous call: going
        /// from 10 to 11 characters returns true, while a 5-character paste or any deletion returns
        /// false.
        /// </summary>
        private bool IsTyping()
        {
            bool isTyping = false;
            if (Text.Length == this._previousTextLength+1)
            {
                isTyping = true;
            }
            this._previousTextLength = Text.Length;
            return isTyping;
        }
        /// <summary>
        /// Clears indicator 0 everywhere, then marks case-sensitive whole-word matches only when
        /// the selection is exactly the word at its start, not part of a word or several words.
        /// </summary>
        private void HighlightSelection()
        {
            this.GetRange().ClearIndicator(0);
            if (this.Selection.Length > 0)
            {
                string selectedText = this.GetWordFromPosition(this.Selection.Start);
                if (Selection.Text != selectedText)
                {
                    return;
                }
                foreach (Range r in FindReplace.FindAll(selectedText, SearchFlags.WholeWord | SearchFlags.MatchCase))
                {
                    if ((object)r != (object)Selection.Range)
                    {
                        r.SetIndicator(0);
                    }
                }
            }
        }
        /// <summary>
        /// Per line of more than one character, counts the run of the line's first character when
        /// it is a space or tab, stopping at the first whitespace that differs from the character
        /// before it, and keeps the smallest nonzero run, with 99 meaning none was found. Both
        /// totals start at 1, so a tie between tabs and spaces selects spaces.
        /// </summary>
        private void ParseFormat()
        {
            int currentTab = 1, currentSpace = 1, currentCRLF = 1, currentLF = 1;
            int minIndentTabs = 99, minIndentSpaces = 99, minIndentCRLF = 99, minIndentLF=99;
            foreach (Line line in Lines)
            {
                int indentTabLevel = 0, indentSpaceLevel = 0, indentLineEndLF = 0, indentLineEndCRLF=0;
                if (line.Text.Length > 1)
                {
                    char previousC = line.Text[0];
                    foreach(char c in line.Text)
                    {
                        if (Equals(c, previousC))
                        {
                            if (c == ' ')
                            {
                                indentSpaceLevel++;
                            }
                            else if (c == '\t')
                            {
                                indentTabLevel++;
                            }
                        }
                        else if (char.IsWhiteSpace(c))
                        {
                            break;
                        }
                        else
                        {
                            // Updated only when a character differs from the previous one and is
                            // not whitespace, so a line holding only indentation never sets a
                            // minimum.
                            minIndentSpaces = (indentSpaceLevel < minIndentSpaces && indentSpaceLevel>0) ? indentSpaceLevel : minIndentSpaces;
                            minIndentTabs = (indentTabLevel < minIndentTabs && indentTabLevel > 0) ? indentTabLevel : minIndentTabs;
                        }
                        previousC = c;
                    }
                    // A line holding '\n' goes into the first counter, and one holding '\r' goes
                    // into the second, so a "\r\n" line counts in both and ties them.
                    if (line.Text.Contains('\n'))
                    {
                        indentLineEndCRLF++;
                    }
                    if (line.Text.Contains('\r'))
                    {
                        indentLineEndLF++;
                    }
                    minIndentLF = (indentLineEndLF < minIndentLF && indentLineEndLF > 0) ? indentLineEndLF : minIndentLF;
                    minIndentCRLF = (indentLineEndCRLF < minIndentCRLF && indentLineEndCRLF > 0) ? indentLineEndCRLF : minIndentCRLF;
                    currentCRLF += indentLineEndCRLF;
                    currentLF += indentLineEndLF;
                    currentSpace += indentSpaceLevel;
                    currentTab += indentTabLevel;
                }
            }
            // More '\n' lines than '\r' lines selects LF, more '\r' lines selects CR, and a tie,
            // as in an all-CRLF text, selects CRLF.
            if (currentCRLF > currentLF)
            {
                EndOfLine.Mode = EndOfLineMode.LF;
            }
            else if (currentCRLF < currentLF)
            {
                EndOfLine.Mode = EndOfLineMode.CR;
            }
            else
            {
                EndOfLine.Mode = EndOfLineMode.Crlf;
            }
            // Example: lines indented by 4 and 8 spaces give a space total of 13 against a tab
            // total of 1, so spaces are used with IndentWidth 4; with no indented lines the width
            // becomes 0.
            Indentation.UseTabs = currentTab > currentSpace;
            Indentation.TabIndents = !Indentation.UseTabs;
            Indentation.IndentWidth = Indentation.UseTabs? (minIndentTabs!=99? minIndentTabs : 0): (minIndentSpaces!=99? minIndentSpaces :0);
            if(FormatChanged != null)
            {
                FormatChanged(this, new EventArgs());
            }
        }
        private void ClearIndentation(Line l)
        {
            if (this.ConfigurationManager.Language != "null")
            {
                l.Indentation = 0;
            }
        }
        /// <summary>
        /// Fold levels start at Scintilla's base of 1024, so a line at level 1026 with width 4 gets
        /// indent 8; in a RAPID module every line other than a module or endmodule line gets one
        /// extra level. Nothing changes while the language is "null".
        /// </summary>
        private void SetIndentation(Line l)
        {
            int width = this.Indentation.UseTabs ? this.Indentation.TabWidth : this.Indentation.IndentWidth;
            int indentRemoval = 0;
            if (IsRapidModule && !TestLineRapidModuleKeyword(l))
            {
                indentRemoval = 1;
            }
            if (this.ConfigurationManager.Language != "null")
            {
                l.Indentation = (l.FoldLevel + indentRemoval - 1024) * width;
            }
        }
        /// <summary>
        /// Sets the flag when the language is rapid and any line starts with module or endmodule;
        /// for any other language the flag is cleared.
        /// </summary>
        private void CheckTextForRapidModuleContext()
        {
            bool isRapidModule = false;
            if (ConfigurationManager.Language == "rapid")
            {
                foreach (Line l in Lines)
                {
                    if (TestLineRapidModuleKeyword(l))
                    {
                        isRapidModule = true;
                        break;
                    }
                }
            }
            this.IsRapidModule = isRapidModule;
        }
        /// <summary>
        /// The test is case-insensitive on the trimmed line and checks only the start, so a line
        /// beginning "modules" also matches.
        /// </summary>
        private bool TestLineRapidModuleKeyword(Line l)
        {
            bool isRapidModuleTrigger = false;
            if (ConfigurationManager.Language == "rapid")
            {
                if (l.Text.ToLower().Trim().StartsWith("module") || l.Text.ToLower().Trim().StartsWith("endmodule"))
                {
                    isRapidModuleTrigger = true;
                }
            }
            return isRapidModuleTrigger;
        }

        /// <summary>
        /// SettingsPath keeps the folder, which is used later to resolve language files; the file
        /// in that folder is created from the defaults when missing, and both dictionaries are then
        /// read from its Extension nodes.
        /// </summary>
        public void LoadSettings(string settingsPath, string settingsFile)
        {
            this.SettingsPath = settingsPath;
            settingsPath = Path.Combine(settingsPath, settingsFile);
            if (!File.Exists(settingsPath))
            {
                this.CreateDefaultSettings(settingsPath);
            }
            XmlDoc settings = new XmlDoc(settingsPath);
            _associatedLanguages = settings.ReadNodesInnerTextsAsDict("Extension", "Language", true);
            _associatedFiles = settings.ReadNodesInnerTextsAsDict("Extension", "File", true);
        }
        public void ShowFindAndReplaceDialog()
        {
            FindReplace.ShowFind();
        }
        /// <summary>
        /// One undo action wraps the loop, so a single undo reverts the re-indent of every line.
        /// </summary>
        public void AutoFormat()
        {
            UndoRedo.BeginUndoAction();
            foreach (Line l in Lines)
            {
                ClearIndentation(l);
                SetIndentation(l);
            }
            UndoRedo.EndUndoAction();
        }
        /// <summary>
        /// Toggles only fold points that are expanded, so collapsed ones stay as they are;
        /// ExpandAll does the reverse.
        /// </summary>
        public void CollapseAll()
        {
            foreach (Line l in Lines)
            {
                if (l.IsFoldPoint && l.FoldExpanded)
                {
                    l.ToggleFoldExpanded();
                }
            }
        }
        public void ExpandAll()
        {
            foreach (Line l in Lines)
            {
                if (l.IsFoldPoint && !l.FoldExpanded)
                {
                    l.ToggleFoldExpanded();
                }
            }
        }
        /// <summary>
        /// Clears the undo history and the language, so callers set a language afterwards to get
        /// highlighting and format detection.
        /// </summary>
        public void SetText(string text)
        {
            Text = text;
            UndoRedo.EmptyUndoBuffer();
            ResetLanguage();
        }
        public void GoToLine(int line)
        {
            GoTo.Line(line - 1);
            Focus();
        }

        public void ResetLanguage()
        {
            ConfigurationManager.Language = "null";
        }
        public void SetLanguageByFileName(string fileName)
        {
            SetLanguageByExtension(Path.GetExtension(fileName));
        }
        /// <summary>
        /// Needs LoadSettings first. An unknown extension leaves language null, which SetLanguage
        /// turns into "null". A language file is applied only when it exists under SettingsPath; an
        /// empty File entry combines to the folder itself, which File.Exists rejects, so the
        /// earlier custom location stays.
        /// </summary>
        public void SetLanguageByExtension(string fileExtension)
        {
            string language = "";
            string file = "";
            _associatedLanguages.TryGetValue(fileExtension.ToLower(), out language);
            _associatedFiles.TryGetValue(fileExtension.ToLower(), out file);
            if (file != null)
            {
                file = Path.Combine(this.SettingsPath, file);
                if (File.Exists(file))
                {
                    ConfigurationManager.CustomLocation = file;
                }
            }
            SetLanguage(language);
        }
        /// <summary>
        /// The language is set before the module check, which reads it; a null name clears the
        /// language and skips format detection.
        /// </summary>
        public void SetLanguage(string languageName)
        {
            if(languageName == null)
            {
                ConfigurationManager.Language = "null";
                return;
            }
            languageName = languageName.ToLowerInvariant();
            ConfigurationManager.Language = languageName;
            CheckTextForRapidModuleContext();
            ParseFormat();
        }
        /// <summary>
        /// Squiggles from the line's first non-blank position for the line length minus its
        /// indentation, and shows a call tip over the line.
        /// </summary>
        public void SemanticError(Line line)
        {
            const int errorIndicator = 9;
            NativeInterface.SetIndicatorCurrent(errorIndicator);
            Indicators[errorIndicator].Style = IndicatorStyle.Squiggle;
            Indicators[errorIndicator].Color = Color.Red;
            NativeInterface.IndicatorFillRange(line.IndentPosition, line.Length - line.Indentation);
            CallTip.Show("Parameters:", CurrentPos, line.IndentPosition, line.EndPosition);
        }
        /// <summary>
        /// The line number is 1-based; 0 or less marks nothing.
        /// </summary>
        public void SyntaxError(int line)
        {
            const int errorIndicator = 9;
            NativeInterface.SetIndicatorCurrent(errorIndicator);
            Indicators[errorIndicator].Style = IndicatorStyle.Squiggle;
            Indicators[errorIndicator].Color = Color.Red;
            if (line > 0)
            {
                int startPos = Lines[line - 1].StartPosition; ;
                int length = Lines[line - 1].EndPosition - startPos;
                NativeInterface.IndicatorFillRange(startPos, length);
            }
        }
        public void SyntaxError(int pos, int length)
        {
            const int errorIndicator = 9;
            NativeInterface.SetIndicatorCurrent(errorIndicator);
            Indicators[errorIndicator].Style = IndicatorStyle.Squiggle;
            Indicators[errorIndicator].Color = Color.Red;
            NativeInterface.IndicatorFillRange(pos, length);
        }
        public void FoldingError(Line line)
        {
            const int errorIndicator = 9;
            NativeInterface.SetIndicatorCurrent(errorIndicator);
            Indicators[errorIndicator].Style = IndicatorStyle.Squiggle;
            Indicators[errorIndicator].Color = Color.Red;
            NativeInterface.IndicatorFillRange(line.IndentPosition, line.Length);
        }
        /// <summary>
        /// Removes every squiggle drawn by the error methods, all of which use indicator 9.
        /// </summary>
        public void ClearErrors()
        {
            GetRange().ClearIndicator(9);
        }

        public void OnTranslation(string language)
        {

	    }
    }
}
