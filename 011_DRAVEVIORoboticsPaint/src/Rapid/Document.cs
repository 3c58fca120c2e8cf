namespace DRAVEVIO.Robotics.Paint.Rapid
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Text;
  using System.Drawing;
  using System.IO;
  using System.Windows.Forms;

  using DRAVEVIO.Robotics.Paint;
  using DRAVEVIO.Robotics.Paint.Collections;
  using DRAVEVIO.Robotics.Paint.Logging;
  using DRAVEVIO.Robotics.Paint.Rapid.Internal;
  using DRAVEVIO.Robotics.Paint.Rapid.Storage;
  using StringBuilder = System.Text.StringBuilder;

  /// <summary>
  /// A Rapid document.
  /// </summary>
  public class Document : IDocument
  {
    private Rapid m_Rapid;

    private Brush m_brushText;
    private Brush m_brushKeywords;
    private Brush m_brushInstructions;
    private Brush m_brushData;
    private Brush m_brushNumber;
    private Brush m_brushString;

    private bool m_bModified;
    private string m_strPath;

    /// <summary>
    /// A collection of images to be used by CodeEdit control. 
    /// Indices to this collection can be used in the code completition collection.
    /// </summary>
    private ImageList m_Images;

    private readonly List<SortedList<int, int>> m_lstIndicators;

    private List<Module> m_lstModules;

    private bool m_ReadOnly;

    /// <summary>
    /// Keep track of modules, routines and instructions of the document.
    /// If false the document is only a vanilla text document.
    /// </summary>
    private bool m_Parsing;

    private bool m_BlockParsing;

    private IStorage m_iStorage;

#region Events

    /// <summary>
    /// Fires when document is loaded.
    /// </summary>
    public event Handler<Document, string> OnLoad;

    /// <summary>
    /// Fires when document is saved.
    /// </summary>
    public event Handler<Document, string> OnSave;

    /// <summary>
    /// Fires when a module is added to the document.
    /// </summary>
    public event Handler<Document, Module> ModuleAdded;

    /// <summary>
    /// Fires when a module is delete from the document.
    /// </summary>
    public event Handler<Document, Module> ModuleDeleted;

    /// <summary>
    /// Fires to signal document parsing progress.
    /// </summary>
    public event Handler<Document, int> ParsingProgress;

#endregion

    /// <summary>
    /// The Rapid instance.
    /// </summary>
    public Rapid Rapid 
    {
      get
      {
        return m_Rapid;
      }
      set
      {
        m_Rapid = value;
      }
    }

    /// <summary>
    /// Gets if document has been modified since loading or last save.
    /// </summary>
    public bool Modified
    {
      get
      {
        return m_bModified;
      }
    }


    /// <summary>
    /// The ImageList describing icons available to CodeEdit.
    /// </summary>
    public ImageList ImageList
    {
      get
      {
        return m_Images;
      }
    }

    internal List<SortedList<int, int>> Indicators
    {
      get { return m_lstIndicators; }
    }



    /// <summary>
    /// Registers a new indicator type.
    /// All indicators of a certain type uses the picture registered with this type. 
    /// </summary>
    public int RegisterIndicatorType()
    {
      // Type ids are list indices: the first registered type is 0, the next 1, and so on. The list
      // is also the lock object.
      lock (m_lstIndicators)
      {
        m_lstIndicators.Add(new SortedList<int, int>());
        return m_lstIndicators.Count - 1;
      }
    }

    /// <summary>
    /// Associates an indicator with a certain line. 
    /// </summary>
    /// <param name="type">Indicator type.</param>
    /// <param name="line">Line number to associate indicator with.</param>
    /// <param name="picture">Index into GutterImageList referring 
    /// to which picture should be used as indicator.</param>
    public void SetIndicator(int type, int line, int picture)
    {
      lock (m_lstIndicators)
      {
        // Ids that were never registered are ignored.
        if (type >= m_lstIndicators.Count)
        {
          return;
        }

        // One picture per line and type; setting the same line again overwrites it.
        m_lstIndicators[type][line] = picture;
      }
    }



    /// <summary>
    /// Removes all indicators of a certain type. 
    /// </summary>
    /// <param name="type">Indicator type to remove.</param>
    public void RemoveIndicators(int type)
    {
      lock (m_lstIndicators)
      {
        if (type >= m_lstIndicators.Count)
        {
          return;
        }

        m_lstIndicators[type].Clear();
      }
    }

    /// <summary>
    /// Gets/Sets the document text.
    /// </summary>
    public string Text
    {
      get
      {
        return m_iStorage.GetText(TextRange.All);
      }
      set
      {
        m_iStorage.Replace(TextRange.All, value);
      }
    }

    /// <summary>
    /// Gets the number of lines
    /// </summary>
    public int Lines { get { return m_iStorage.Lines; } }

    /// <summary>
    /// Gets the list of modules.
    /// </summary>
    public virtual List<Module> Modules
    {
      get
      {
        return m_lstModules;
      }
    }


    /// <summary>
    /// Gets the read-only flag.
    /// </summary>
    public bool ReadOnly
    {
      get { return m_ReadOnly; }
    }

    /// <summary>
    /// Gets/Sets if document should be parsed.
    /// </summary>
    public bool Parsing
    {
      get
      {
        return m_Parsing;
      }
      set
      {
        if (m_Parsing == value)
        {
          return;
        }

        // ParserResyncDocument is forced because m_Parsing is still false at this point and would
        // otherwise make it return early.
        if (value)
        {
          ParserResyncDocument(true);
        }
        else
        {
          m_lstModules.Clear();
        }

        m_Parsing = value;
      }
    }

    internal bool BlockParsing
    {
      get
      {
        return m_BlockParsing;
      }
      set
      {
        // Releasing the block always runs Resync, which also clears the instruction cache and
        // fires TextChanged.
        m_BlockParsing = value;
        if (m_BlockParsing)
        {
          return;
        }
        Resync();
      }
    }

    /// <summary>
    /// The storage instance.
    /// </summary>
    public IStorage Storage
    {
      get
      {
        return m_iStorage;
      }
      set
      {
        if (value == m_iStorage)
        {
          return;
        }

        // Unhooks the old storage so its events no longer reach this document.
        if (m_iStorage != null)
        {
          m_iStorage.TextInserted -= new Handler<TextRange>(m_iStorage_TextInserted);
          m_iStorage.TextDeleted -= new Handler<TextRange>(m_iStorage_TextDeleted);
          m_iStorage.TextReplaced -= new Handler<TextRange, TextRange>(m_iStorage_TextReplaced);
          m_iStorage = null;
        }

        // A null value is replaced by a new Memory storage, so m_iStorage is not null once the
        // setter has run.
        if (value == null)
        {
          m_iStorage = new Memory(this);
        }
        else
        {
          m_iStorage = value;
        }

        m_iStorage.TextInserted += new Handler<TextRange>(m_iStorage_TextInserted);
        m_iStorage.TextDeleted += new Handler<TextRange>(m_iStorage_TextDeleted);
        m_iStorage.TextReplaced += new Handler<TextRange, TextRange>(m_iStorage_TextReplaced);
        Resync();
      }
    }


    private void m_iStorage_TextReplaced(TextRange value1, TextRange value2)
    {
      SetModified(true);
      if (this.m_BlockParsing || m_Parsing == false)
      {
        return;
      }
      ParserResyncDocument(false);
      Fire_TextChanged();
    }

    private void m_iStorage_TextDeleted(TextRange value)
    {
      SetModified(true);
      if (this.m_BlockParsing || m_Parsing == false)
      {
        return;
      }
      // Deletions within one line are handled in place by the modules. Deletions across lines
      // reparse the whole document.
      if (value.Start.Line == value.End.Line)
      {
        Fire_TextDeleted(value);
      }
      else
      {
        ParserResyncDocument(false);
      }
      Fire_TextChanged();
    }

    private void m_iStorage_TextInserted(TextRange value)
    {
      // Modified is set even while parsing is blocked or disabled, so Load has to clear it again
      // after filling the storage.
      SetModified(true);
      if (this.m_BlockParsing || m_Parsing == false)
      {
        return;
      }

      if (value.Start.Line == value.End.Line)
      {
        Fire_TextInserted(value);
      }
      else if (value.Start.Line + 1 == value.End.Line)
      {
        // The insert spans exactly one line break. If the new line holds non-blank text up to the
        // end column, the module structure may have changed, so the whole document is reparsed. If
        // that text is only spaces or tabs, the modules are updated in place. For example,
        // inserting "\r\n   " ends at column 3, and its prefix "   " trims to nothing.
        if (GetText(new TextRange(value.End.Line, 0, value.End.Line, value.End.Column)).Trim(new char[] { ' ', '\t' }).Length > 0)
        {
          ParserResyncDocument(false);
        }
        else
        {
          Fire_TextInserted(value);
        }
      }
      else
      {
        ParserResyncDocument(false);
      }

      Fire_TextChanged();
    }

    /// <summary>
    /// Constructs a new Rapid document.
    /// </summary>
    public Document()
    {
      // Starting at null means the Storage setter has no previous storage to unhook.
      m_iStorage = null;
      this.m_BlockParsing = false;
      m_Parsing = true;
      m_Images = new ImageList();
      m_lstIndicators = new List<SortedList<int, int>>();
      m_Images.ImageSize = new Size(16, 16);

      // If construction fails, the exception is only logged and m_Rapid stays null.
      InitalizeRapid();

      m_bModified = false;
      m_ReadOnly = false;
      m_strPath = "";
      m_brushText = new SolidBrush(Color.Black);
      m_brushKeywords = new SolidBrush(Color.Blue);
      m_brushInstructions = new SolidBrush(Color.DarkGoldenrod);
      m_brushData = new SolidBrush(Color.DarkGoldenrod);
      m_brushNumber = new SolidBrush(Color.DarkCyan);
      m_brushString = new SolidBrush(Color.DarkRed);

      m_lstInstructionsQueryCache = new Dictionary<string, InstructionType>();

      m_lstModules = new List<Module>();

      // Must come after the cache and module list are created, because the Storage setter calls
      // Resync, which clears the cache and fills the list.
      this.Storage = new Memory(this);
    }

    /// <summary>
    /// Gets a line.
    /// </summary>
    public string GetLine(int index)
    {
      return m_iStorage.GetText(index);
    }

    internal void SetModified(bool modified)
    {
      m_bModified = modified;
    }

    /// <summary>
    /// Replaces the content of a line.
    /// </summary>
    /// <param name="index">Line index.</param>
    /// <param name="text">Content.</param>
    public void SetLine(int index, string text)
    {
      if (ReadOnly)
      {
        return;
      }

      // An end column of -1 means up to the end of the line, as GetText treats negative end
      // columns.
      Replace(new TextRange(new TextPosition(index, 0), new TextPosition(index, -1)), text);
    }

    /// <summary>
    /// Inserts a new line.
    /// </summary>
    /// <param name="index">Line index.</param>
    /// <param name="text">Content.</param>
    public void InsertLine(int index, string text)
    {
      if (ReadOnly)
      {
        return;
      }

      // The appended line break makes the text a line of its own and moves the old line at index
      // down by one.
      Insert(new TextPosition(index, 0), text + "\r\n", out TextRange _);
    }

    /// <summary>
    /// Deletes a line.
    /// </summary>
    /// <param name="index">Line index.</param>
    public void DeleteLine(int index)
    {
      if (ReadOnly)
      {
        return;
      }

      try
      {
        // Deletes from the start of the line to the start of the next one, so the line break goes
        // too. Exceptions are logged, not rethrown.
        Delete(new TextRange(new TextPosition(index, 0), new TextPosition(index + 1, 0)));
      }
      catch (Exception exc)
      {
        Robotics.Paint.Logging.Log.Exception(exc);
      }
    }

    /// <summary>
    /// Clears the document.
    /// </summary>
    public void Clear()
    {
      m_bModified = false;
      m_strPath = "";
      // Path and flag are reset before the storage is emptied.
      m_iStorage.Delete(TextRange.All);
    }

    /// <summary>
    /// Adds a line(s)
    /// </summary>
    /// <param name="text"></param>
    public void AddLine(string text)
    {
      // Inserts at the very start of the document and goes straight to storage, so the ReadOnly
      // check is not applied.
      m_iStorage.Insert(new TextPosition(0, 0), text, out TextRange _ );
      SetModified(true);
    }

    /// <summary>
    /// Loads a file into the document.
    /// </summary>
    /// <param name="path">File path.</param>
    public bool Load(string path)
    {
      // Blocking parsing keeps the storage events from reparsing on Clear and on the Replace
      // below. Setting BlockParsing back to false runs one Resync, on every return path including
      // failures.
      BlockParsing = true;
      Clear();

      if (!File.Exists(path))
      {
        BlockParsing = false;
        return false;
      }

      FileStream opened;
      try
      {
        opened = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read,
                       1024, false);
      }
      catch (Exception)
      {
        BlockParsing = false;
        throw;
      }

      using (var fs = opened)
      {
        if (fs == null)
        {
          BlockParsing = false;
          return false;
        }

        try
        {
          // Files are read as Windows-1252. A byte order mark in the file takes precedence because
          // detection is enabled.
          using (var sr = new StreamReader(fs, Encoding.GetEncoding(1252), true))
          {
            if (sr == null)
            {
              BlockParsing = false;
              return false;
            }
            // Tabs become three spaces and trailing line breaks are dropped. For example,
            // "A\tB\r\n\r\n" is stored as "A   B".
            m_iStorage.Replace(TextRange.All, sr.ReadToEnd().Replace("\t", "   ").TrimEnd(new char[] { '\r', '\n' }));

          }
        }
        catch (Exception)
        {
          return false;
        }
        finally
        {
          BlockParsing = false;
        }
      }

      m_strPath = path;
      // Reset here because the Replace above raised a storage event that set the flag.
      m_bModified = false;

      m_Rapid.Loaded(path);

      if (OnLoad != null)
      {
        OnLoad(this, path);
      }

      return true;
    }

    /// <summary>
    /// Saves the document to a file.
    /// </summary>
    /// <param name="path">Target path.</param>
    public bool Save(string path)
    {
      bool retVal = false;

      // Written as Windows-1252 to match Load. Exceptions from opening the file propagate instead
      // of returning false.
      using (StreamWriter stream = new StreamWriter(path, false, Encoding.GetEncoding(1252)))
      {
        retVal = Save(stream);
      }

      // OnSave fires whether or not the write succeeded.
      if (OnSave != null)
      {
        OnSave(this, path);
      }

      return retVal;
    }

    /// <summary>
    /// Saves the document to a stream.
    /// </summary>
    /// <param name="stream">Target stream.</param>
    public bool Save(StreamWriter stream)
    {
      try
      {
        if (stream == null)
        {
          return false;
        }

        stream.Write(m_iStorage.GetText(TextRange.All));
        // Closes the writer it was given, so the caller cannot write to it afterwards.
        stream.Close();
      }
      catch
      {
        return false;
      }

      // Cleared only when the write succeeded.
      m_bModified = false;
      return true;
    }

    /// <summary>
    /// Intialize the Rapid instance.
    /// </summary>
    protected void InitalizeRapid()
    {
      try
      {
        m_Rapid = new Rapid(this);
      }
      catch (Exception exc)
      {
        Log.Exception(exc);
      }
    }

    public Brush GetTextColor(string token)
    {
      // Lower-cased first, so only lower-case entries in the instruction, keyword and data type
      // lists can match.
      token = token.ToLower();

      if (m_Rapid.InstructionTypes.ContainsKey(token))
      {
        return m_brushInstructions;
      }

      if (m_lstInstructionsQueryCache.ContainsKey(token))
      {
        return m_brushInstructions;
      }

      foreach (string s in m_Rapid.Keywords)
      {
        if (s == token) return m_brushKeywords;
      }

      if (m_Rapid.DataTypes.ContainsKey(token)) return m_brushData;

      // Requires a non-empty token.
      char check = token[0];

      // Quoted at both ends counts as a string; a single quote character alone also passes, since
      // it is both first and last.
      if (check == '\"' && token[token.Length - 1] == '\"')
        return m_brushString;
      // Starts like a number, and every character must be a digit, '.', '+', '-', 'e' or 'E'. For
      // example, "1.5e-3" is a number, while "-x" is text.
      if ((check >= '0' && check <= '9') || check == '.' || check == '-' || check == '+')
      {
        foreach (char c in token)
        {
          if ((c >= '0' && c <= '9') || c == '.' || c == '-'
            || c == '+' || c == 'e' || c == 'E')
            continue;
          return m_brushText;
        }
        return m_brushNumber;
      }

      return m_brushText;
    }

    private string GetWord(ref Point position)
    {
      string line = GetLine(position.Y);
      return "";
    }

#region TextChanged

    private event Handler<Document> m_TextChanged;

    /// <summary>
    /// Fires when the document text has changed.
    /// </summary>
    public event Handler<Document> TextChanged
    {
      add
      {
        m_TextChanged += value;
      }
      remove
      {
        m_TextChanged -= value;
      }
    }

    private void Fire_TextChanged()
    {
      try
      {
        if (m_TextChanged != null)
        {
          // Each handler is called on its own, so one throwing handler is logged and the rest
          // still run.
          foreach (Delegate del in m_TextChanged.GetInvocationList())
          {
            try
            {
              (del as Handler<Document>)(this);
            }
            catch (Exception ex)
            {
              Log.Exception(ex);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Log.Exception(ex);
      }
    }

#endregion

    /// <summary>
    /// Causes the document to be parsed again.
    /// </summary>
    public void Resync()
    {
      // Cleared so names that missed before the reparse are looked up again.
      m_lstInstructionsQueryCache.Clear();
      ParserResyncDocument(false);
      try
      {
        Fire_TextChanged();
      }
      catch (Exception exc)
      {
        Log.Exception(exc);
      }
    }

    /// <summary>
    /// Causes the document to be parsed again.
    /// </summary>
    private void ParserResyncDocument(bool forceParsing)
    {
      // Modules are cleared even when parsing is blocked or off, so Modules stays empty until the
      // next parse.
      m_lstModules.Clear();

      if (m_BlockParsing || (!m_Parsing && !forceParsing))
      {
        return;
      }

      int time = Environment.TickCount;
      Robotics.Paint.Logging.Log.Msg(Robotics.Paint.Logging.Log.Severity.Info, GetType().ToString() +
        "::ParserResyncDocument(): Start parsing");

      Parser parser = new Parser();
      parser.OnParsedLine += new Handler<Parser, int>(parser_OnParsedLine);

      try
      {
        TextRange range = new TextRange();
        Module module = null;
        // Each Parse continues from the range left by the previous one. The module whose Parse
        // returned false is discarded.
        do
        {
          if (module != null)
          {
            // A module is always added because it may specify an empty set of routines.
            string strName = module.Name;
            m_lstModules.Add(module);
          }

          module = new Module(this, null);
        } while (module.Parse(parser, ref range));
      }
      catch (Exception exc)
      {
        Log.Exception(exc);
      }
      parser.OnParsedLine -= new Handler<Parser, int>(parser_OnParsedLine);

      Robotics.Paint.Logging.Log.Msg(Robotics.Paint.Logging.Log.Severity.Info, GetType().ToString() +
        "::ParserResyncDocument(): End parsing - parsing took " + (Environment.TickCount - time) + " ms");
    }


    private void parser_OnParsedLine(Parser sender, int value)
    {
      if (ParsingProgress != null)
      {
        int progress;
        int lines = Storage.Lines;
        if (lines > 0)
        {
          progress = value * 100 / Storage.Lines;
        }
        else
        {
          progress = 0;
        }
        ParsingProgress(this, progress);
      }
    }

    /// <summary>
    /// Gets the text specified by the range argument.
    /// </summary>
    /// <param name="range"></param>
    /// <returns></returns>
    public string GetText(TextRange range)
    {
      // An empty range yields an empty string.
      if (range.Start == range.End)
      {
        return string.Empty;
      }

      TextPosition start = TextRange.StartOf(range);
      TextPosition end = TextRange.EndOf(range);


      if (start.Line == end.Line)
      {
        string line = GetLine(start.Line);
        if (start.Column > line.Length - 1)
        {
          return string.Empty;
        }

        // A negative end column reads to the end of the line.
        if (end.Column < 0)
        {
          return line.Substring(start.Column);
        }

        // Reduces to line.Length < end.Column. An end past the line returns empty instead of
        // letting Substring throw; for example, "abc" with end column 5.
        if (line.Length - start.Column - (end.Column - start.Column) < 0)
        {
          return string.Empty;
        }

        return line.Substring(start.Column, (end.Column - start.Column));
      }

      StringBuilder strBuilder = new StringBuilder();

      string firstLine = GetLine(start.Line);

      if (!string.IsNullOrEmpty(firstLine))
      {
        // A start column beyond the line is clamped to the end of the line.
        strBuilder.Append(firstLine.Substring(Math.Min(firstLine.Length, start.Column)));
      }

      for (int i = start.Line + 1; i < end.Line; i++)
      {
        // Lines are joined with CRLF.
        strBuilder.Append("\r\n");
        strBuilder.Append(GetLine(i));
      }

      // An end line beyond the document adds nothing further; the end column is clamped to the
      // line length.
      if (end.Line < Lines)
      {
        strBuilder.Append("\r\n");
        string lastLine = GetLine(end.Line);
        if (lastLine.Length > end.Column)
        {
          strBuilder.Append(lastLine.Substring(0, end.Column));
        }
        else
        {
          strBuilder.Append(lastLine);
        }
      }

      return strBuilder.ToString();
    }

    /// <summary>
    /// Returns the object which contains the specified position.
    /// </summary>
    /// <param name="textPosition"></param>
    /// <returns></returns>
    public RapidItem GetContext(TextPosition textPosition, out TextRange range)
    {
      // The first module that returns an item wins. The range is whatever the last module called
      // wrote.
      range = TextRange.None;

      foreach (Module module in Modules)
      {
        RapidItem item = module.GetContext(textPosition, out range);
        if (item != null)
        {
          return item;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the object which contains the specified position.
    /// </summary>
    /// <param name="textPosition"></param>
    /// <returns></returns>
    public RapidItem GetContext(TextPosition textPosition)
    {
      TextRange range = TextRange.None;

      foreach (Module module in Modules)
      {
        RapidItem item = module.GetContext(textPosition, out range);
        if (item != null)
        {
          return item;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the routine of the context.
    /// </summary>
    /// <param name="textPosition"></param>
    /// <returns></returns>
    public Routine GetContextRoutine(TextPosition textPosition)
    {
      RapidItem context = GetContext(textPosition, out TextRange _);

      // Climbs at most argument, then instruction, then routine. Any other context gives null.
      if (context is InstructionArgument)
      {
        context = context.Parent;
      }

      if (context is Instruction)
      {
        context = context.Parent;
      }

      if (context is Routine)
      {
        return context as Routine;
      }

      return null;
    }

    /// <summary>
    /// Gets a list of variables for a certain type.
    /// </summary>
    /// <param name="type">Data type</param>
    /// <returns>A list of variables.</returns>
    public virtual Collection<Variable> GetVariables(string type, RapidItem context)
    {
      List<Variable> variables = new List<Variable>();
      foreach (Module module in Modules)
      {
        variables.AddRange(module.GetVariables(type, context));
      }
      return new Collection<Variable>(variables);
    }

    /// <summary>
    /// Selects a word in a line.
    /// </summary>
    /// <param name="position">Position specifying the line and a version in the word.</param>
    /// <param name="range">Word text range.</param>
    public void SelectWord(TextPosition position, out TextRange range)
    {
      range = new TextRange(position, position);

      // The line is lower-cased, so the upper-case letters in the word set never match.
      string line = GetLine(position.Line).ToLower();
      // If the line is empty; return.
      if (line.Length == 0)
      {
        return;
      }

      // Moves left while the preceding character is a word character.
      for (; range.Start.Column > 0 && "01234567890.abcdefghijklmnopqrstuvwxyz+-<>ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(line[range.Start.Column - 1]) != -1; range.Start.Column--)
      {
        // Find first column of word.
      }

      range.End = range.Start;
      // Stops at the first non-word character or at the end of the line.
      for (; range.End.Column < line.Length && "01234567890.abcdefghijklmnopqrstuvwxyz+-<>ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(line[range.End.Column]) != -1; range.End.Column++)
      {
        // Find last column of word.
      }
    }

    /// <summary>
    /// Gets next word in the document.
    /// </summary>
    /// <param name="position">Position where to start searching.</param>
    /// <param name="range">Range of the search result.</param>
    /// <returns>The next word or an empty string if search was not succesfull.</returns>
    public string NextWord(TextPosition position, out TextRange range)
    {
      Parser parser = new Parser();
      range = new TextRange(position, position);
      parser.NextToken(this, ref range);
      return parser.ToString();
    }

    /// <summary>
    /// Gets previous word in the document.
    /// </summary>
    /// <param name="position">Position where to start searching.</param>
    /// <param name="range">Range of the search result.</param>
    /// <returns>The previous word or an empty string of search was not succesfull.</returns>
    public string PreviousWord(TextPosition position, out TextRange range)
    {
      Parser parser = new Parser();
      range = new TextRange(position, position);
      parser.PreviousToken(this, ref range);
      return parser.ToString();
    }

    /// <summary>
    /// A handler called when a variable is requested by a rapid document.
    /// </summary>
    public delegate Variable QueryVariableHandler(string name);

    /// <summary>
    /// Event to be fired when unable to find a certain variable.
    /// </summary>
    public event QueryVariableHandler QueryVariable;

    /// <summary>
    /// Gets the variable of a specified name.
    /// </summary>
    /// <param name="name">Variable name.</param>
    /// <param name="context">Context to search in. The context determines if local variables are included in the seach.</param>
    /// <returns>The variable or null if not found.</returns>
    public Variable GetVariable(string name, RapidItem context)
    {
      // Iterate over modules
      foreach (Module module in Modules)
      {
        // Modules are searched in list order before any handler is asked.
        Variable retVal = module.GetVariable(name, context);
        if (retVal != null)
        {
          return retVal;
        }
      }

      // Query for the variable
      if (QueryVariable != null)
      {
        Delegate[] handlers = QueryVariable.GetInvocationList();
        // The first handler returning a variable ends the search; later handlers are not called.
        foreach (Delegate del in handlers)
        {
          QueryVariableHandler handler = (QueryVariableHandler)del;
          Variable retVal = handler(name);
          if (retVal != null)
          {
            return retVal;
          }
        }
      }

      return null;
    }

#region TextDeleted

    private void Fire_TextDeleted(TextRange range)
    {
      // The array copy lets modules leave m_lstModules, for example through DeleteModule, during
      // the loop without breaking the enumeration.
      Module[] modules = Modules.ToArray();
      foreach (Module module in modules)
      {
        module.OnDeleted(new TextRange(range));
      }

      if (TextDeleted != null)
        TextDeleted(this, range);
    }

    /// <summary>
    /// Fires subsequent to a text change.
    /// Can be used to track changes in a document.
    /// NO Changes should be made in this handler.
    /// </summary>
    public event Handler<Document, TextRange> TextDeleted;
#endregion

    /// <summary>
    /// Deletes a range in the document.
    /// </summary>
    /// <param name="range">Position to delete.</param>
    public virtual void Delete(TextRange range)
    {
      if (ReadOnly)
      {
        return;
      }

      Delete(range, true);
    }

    /// <summary>
    /// Deletes a range in the document.
    /// </summary>
    /// <param name="range">Position to delete.</param>
    private void Delete(TextRange range, bool fireTextChanged)
    {
      m_iStorage.Delete(range);
    }

#region TextInserted

    private void Fire_TextInserted(TextRange range)
    {
      Module[] modules = Modules.ToArray();
      foreach (Module module in modules)
      {
        module.OnInserted(range);
      }

      // Handle the insertion of a new module.
      RapidItem context = GetContext(range.Start);
      // If the context is not null, the inserted text is included in an item (module). 
      // If not check if a new module is inserted.
      if (context == null)
      {
        //  Find previous module
        Module prevModule = GetModuleBefore(range.Start);
        TextRange begin = new TextRange();
        if (prevModule != null)
        {
          begin.Start = prevModule.Range.End;
          begin.End = prevModule.Range.End;
        }


        Parser parser = new Parser();
        Module module = new Module(this, null);
        if (module.Parse(parser, ref begin))
        {
          m_lstModules.Add(module);
          // The new module was appended at the end but may lie between existing ones, so the list
          // is sorted again.
          m_lstModules.Sort(new RapidItemComparer<Module>());

          if (ModuleAdded != null)
          {
            ModuleAdded(this, module);
          }
        }
      }

      if (TextInserted != null)
      {
        TextInserted(this, range);
      }
    }

    /// <summary>
    /// Fires subsequent to a text change.
    /// Can be used to track changes in a document.
    /// NO Changes should be made in this handler.
    /// </summary>
    public event Handler<Document, TextRange> TextInserted;

#endregion

    /// <summary>
    /// Inserts text at a specified position.
    /// </summary>
    /// <param name="position">Position to insert text at.</param>
    /// <param name="text">Text to insert.</param>
    /// <returns>Text range.</returns>
    public virtual void Insert(TextPosition position, string text, out TextRange range)
    {
      if (ReadOnly)
      {
        range = new TextRange();
        return;
      }

      Insert(position, text, out range, true);
    }

    /// <summary>
    /// Inserts text at a specified position.
    /// </summary>
    /// <param name="position">Position to insert text at.</param>
    /// <param name="text">Text to insert.</param>
    /// <param name="range">Text range out.</param>
    private void Insert(TextPosition position, string text, out TextRange range, bool fireTextChanged)
    {
      m_iStorage.Insert(position, text, out range);
    }

    /// <summary>
    /// Replaces a range of text.
    /// </summary>
    /// <param name="range">Range to replace.</param>
    /// <param name="text">New text.</param>
    /// <returns>Range in document containing new text.</returns>
    public TextRange Replace(TextRange range, string text)
    {
      // An empty range becomes a plain insert. Both paths return a default TextRange when
      // read-only.
      if (range.Start == range.End)
      {
        this.Insert(range.Start, text, out TextRange inserted);
        return inserted;
      }
      else
      {
        return Replace(range, text, true);
      }
    }

    /// <summary>
    /// Replaces a range of text.
    /// </summary>
    /// <param name="range">Range to replace.</param>
    /// <param name="text">New text.</param>
    /// <returns>Range in document containing new text.</returns>
    private TextRange Replace(TextRange range, string text, bool fireTextChanged)
    {
      if (ReadOnly)
      {
        return new TextRange();
      }

      return m_iStorage.Replace(range, text);
    }

    /// <summary>
    /// Gets the module specified.
    /// </summary>
    /// <param name="name">Name of module.</param>
    /// <returns></returns>
    public Module GetModule(string name)
    {
      if (name == null)
      {
        return null;
      }

      foreach (Module module in Modules)
      {
        // Case-insensitive; the first match is returned.
        if (module.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
        {
          return module;
        }
      }
      return null;
    }

    /// <summary>
    /// Gets the module at a specified index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Module GetModule(int index)
    {
      // return if index is out of range
      if (index < 0 || index >= m_lstModules.Count)
      {
        return null;
      }

      return m_lstModules[index];
    }

    /// <summary>
    /// Gets the module that begins closest before a certain position in the document.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private Module GetModuleBefore(TextPosition position)
    {
      Module returnVal = null;
      foreach (Module module in Modules)
      {
        // Returns the last module in list order whose end is at or before the position, so this
        // relies on the list being kept in document order.
        if (module.Range.End <= position)
        {
          returnVal = module;
        }
      }
      return returnVal;
    }

    /// <summary>
    /// Exceptions from removal or from ModuleDeleted handlers are logged, not rethrown.
    /// </summary>
    internal void DeleteModule(Module module)
    {
      try
      {
        m_lstModules.Remove(module);
        // Marked invalid so code still holding the module can tell it is gone.
        module.SetValid(false);

        if (ModuleDeleted != null)
        {
          ModuleDeleted(this, module);
        }
      }
      catch (Exception exc)
      {
        Robotics.Paint.Logging.Log.Exception(exc);
      }
    }

    Dictionary<string, InstructionType> m_lstInstructionsQueryCache;

    public InstructionType GetInstructionType(string name)
    {
      // Attempt to find the type by first checking the intruction type list and then the match cache.
      if (m_Rapid.InstructionTypes.ContainsKey(name))
      {
        return m_Rapid.InstructionTypes[name];
      }

      if (m_lstInstructionsQueryCache.ContainsKey(name))
      {
        return m_lstInstructionsQueryCache[name];
      }

      // No match
      m_lstInstructionsQueryCache.Add(name, null);
      return null;
    }

  }
}
