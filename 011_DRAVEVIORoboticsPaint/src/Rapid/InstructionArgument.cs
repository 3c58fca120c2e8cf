using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
  /// <summary>
  /// Provides access to information of an instruction argument
  /// </summary>
  public class InstructionArgument : RapidItem
  {
    /// <summary>
    /// Arguments starts with this string
    /// </summary>
    private const string _OptionalArgument = @"\";

    private const string _Switch = "switch";


    private InstructionArgumentType m_ArgumentType;
    private RapidText m_Name;
    private RapidValue m_Value;

    public InstructionArgumentType ArgumentType
    {
      get
      {
        return m_ArgumentType;
      }
    }

    public RapidText Name
    {
      get
      {
        return m_Name;
      }
    }

    public RapidValue Value
    {
      get
      {
        return m_Value;
      }
    }

    public bool Optional
    {
      get
      {
        return m_ArgumentType.Optional;
      }
    }

    public string TypeName
    {
      get
      {
        return m_ArgumentType.Type;
      }
    }

    internal InstructionArgument(Document document, RapidItem parent, InstructionArgumentType argumentType)
        : base(document, parent)
    {
        m_ArgumentType = argumentType;
        // Data type keys are looked up lower-cased. An argument whose type is not a known data
        // type still gets a value, just without a data type.
        if (document.Rapid.DataTypes.ContainsKey(argumentType.Type.ToLower())) {
            m_Value = new RapidValue(document, this, document.Rapid.DataTypes[argumentType.Type.ToLower()]);
        } else {
            m_Value = new RapidValue(document, this, null);
        }
        m_Name = new RapidText(document, this, TextRange.None);
    }


    internal override bool Parse(Parser parser, ref TextRange rangeArgument)
    {
      // Work on a copy, so a failed optional match leaves the caller's range where it was.
      TextRange range = new TextRange(rangeArgument);
      if (m_ArgumentType.Optional)
      {
        // Read next token (remember read only)
        parser.NextToken(Document, ref range);
        // Optional arguments starts with \
        if (!parser.TokenEqualsNoCase(InstructionArgument._OptionalArgument))
        {
          // No leading backslash means this optional argument is not written here. rangeArgument
          // is still untouched.
          return false;
        }
        // Start of range
        this.Range.Start = range.Start;
        // Parse name of argument
        if (!m_Name.Parse(parser, ref range))
        {
          return false;
        }
        // So far so good, is this argument used?
        if (!m_Name.Text.Equals(m_ArgumentType.Name, StringComparison.OrdinalIgnoreCase))
        {
          // Another optional argument sits at this position. Names compare case-insensitively,
          // e.g. "\wobj" matches a definition named "WObj".
          return false;
        }
        // Set range to name of optional argument
        rangeArgument = range;

        // Read next argument. May be parameter values, but could be part of next optional argument
        parser.NextToken(Document, ref range);

        // Check if a parameter value follows
        if (!parser.TokenEqualsNoCase(":="))
        {
          // No parameter value wanted
          Range.End = rangeArgument.End;
          // Switch form "\Name". rangeArgument stays at the end of the name, so the token just
          // read past it (maybe the next "\") is read again by whoever parses next.
          return true;
        }

        // done, try to parse optional parameter value of named argument
        if (!m_Value.Parse(parser, ref range))
        {
          // Optional parameter value not found
          return false;
        }
        // Everything parsed as assumed
        rangeArgument = range;
        Range.End = range.End;
        return true;

      }
      // Not an optional argument
      else if (m_Value.Parse(parser, ref rangeArgument))
      {
        // A required argument spans exactly its value.
        Range = m_Value.Range;
        return true;
      }
      return false;
    }

    internal override bool OnDeleted(TextRange range)
    {
      if (!base.OnDeleted(range))
      {
        return false;
      }
      m_Value.OnDeleted(range);
      m_Name.OnDeleted(range);
      return true;
    }

    internal override bool OnInserted(TextRange range)
    {
      if (!base.OnInserted(range))
      {
        return false;
      }
      m_Value.OnInserted(range);
      m_Name.OnInserted(range);
      return true;
    }

    public override string ToString()
    {
      // Required arguments print the bare value. Optional ones print "\Name:=value", or just
      // "\Name" when the type is "switch".
      if (!Optional)
      {
        // Return value as is
        return Value.Value;
      }
      // Create value string as argument name + parameter value
      StringBuilder strBldrArgument = new StringBuilder();
      strBldrArgument.Append(_OptionalArgument);
      strBldrArgument.Append(Name.Text);
      if (!TypeName.Equals(InstructionArgument._Switch, StringComparison.OrdinalIgnoreCase))
      {
        strBldrArgument.Append(":=");
        strBldrArgument.Append(Value.Value);
      }
      return strBldrArgument.ToString();
    }

    public override bool Equals(object obj)
    {
      InstructionArgument argument = obj as InstructionArgument;
      if (argument == null)
      {
        // Anything that is not an InstructionArgument falls back to base equality.
        return base.Equals(obj);
      }


      // Two arguments are equal when their definitions share a name, ignoring case. Their values
      // are not compared.
      return argument.ArgumentType.Name.Equals(ArgumentType.Name, StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
      // Hashes with the same case-insensitive comparer as Equals, so equal arguments hash alike.
      return StringComparer.OrdinalIgnoreCase.GetHashCode(ArgumentType.Name);
    }
  }
}
