/*
 * Defines a line and column position and a set of symbol search options, and turns those options
 * into request text in two forms. GetPropArgs builds space-separated dash switches, while
 * GetRwsArgs builds key=value pairs joined by ampersands. Both read the same public fields at call
 * time, so options are set first and either builder is called afterwards. The constructors'
 * defaults decide which switches or pairs are left out.
 */
using System;

namespace RobotStudio.Services.RobApi
{
  /// <summary>
  /// A line and column pair; both argument builders treat the all-zero value as no position.
  /// </summary>
  public struct RobPos
  {
    public int Line;
    public int Column;
    public RobPos(int line, int column)
    {
      Line = line;
      Column = column;
    }
  }

  public class RobSymbolSearchProperties
  {
    public string DataType;
    public RobSymbolType SymbolTypes;
    public string Url = @"/RAPID";
    public string RegEx;
    public RobSymbolSearchMethod SearchMethod;
    public RobPos Position;
    public string BlockUrl;
    public int StackFrame;
    public bool Recursive;
    public bool OnlyUsed;
    public bool LocalVisibility;
    public bool GlobalVisibility;
    public RobClassificationKey ClassificationKey;
    public bool NoShared;

    /// <summary>
    /// Defaults are block search, both visibilities on and no symbol types; every other constructor
    /// chains here first, then overrides.
    /// </summary>
    public RobSymbolSearchProperties()
    {
      SearchMethod = RobSymbolSearchMethod.Block;
      LocalVisibility = true;
      GlobalVisibility = true;
      SymbolTypes = RobSymbolType.NoSymbol;
    }

    public RobSymbolSearchProperties(RobSymbolType symbolTypes, RobSymbolSearchMethod method) : this()
    {
      SymbolTypes = symbolTypes;
      SearchMethod = method;
    }

    /// <summary>
    /// Chains through the two-argument constructor, so a position search always uses the Scope
    /// method.
    /// </summary>
    public RobSymbolSearchProperties(RobSymbolType symbolTypes, RobPos pos) 
      : this(symbolTypes, RobSymbolSearchMethod.Scope)
    {
      Position = pos;
    }

    /// <summary>
    /// Keeps all defaults; the key is only emitted when its integer value is positive.
    /// </summary>
    public RobSymbolSearchProperties(RobClassificationKey key) : this() {
      ClassificationKey = key;
    }

    /// <summary>
    /// -SymTyp comes first and -Output is always present; other switches appear only when their
    /// field differs from its default. Example: symbol types with integer value 5, RegEx "^p",
    /// Recursive true and output value 1 give: -SymTyp 5 -RegExp "^p" -Recursive -Output 1.
    /// </summary>
    internal string GetPropArgs(RobSymbolSearchOutput output)
    {
      var sb = new System.Text.StringBuilder();

      sb.AppendFormat("-SymTyp {0}", (int)SymbolTypes);
      if (!string.IsNullOrEmpty(DataType))
      {
        // URL-style types go out as -TypURL without a leading slash, so "/RAPID/num" becomes
        // "RAPID/num"; any other text is sent as a plain -DatTyp name.
        if (DataType.StartsWith("RAPID/", StringComparison.Ordinal))
          sb.AppendFormat(" -TypURL \"{0}\"", DataType);
        else if (DataType.StartsWith("/RAPID/", StringComparison.Ordinal))
          sb.AppendFormat(" -TypURL \"{0}\"", DataType.Substring(1));
        else
          sb.AppendFormat(" -DatTyp \"{0}\"", DataType);
      }

      if (!string.IsNullOrEmpty(RegEx))
        sb.AppendFormat(" -RegExp \"{0}\"", RegEx);

      if ((int) ClassificationKey > 0)
        sb.AppendFormat(" -Key {0}", (int) ClassificationKey);

      if (SearchMethod != RobSymbolSearchMethod.Block)
        sb.AppendFormat(" -View {0}", (int)SearchMethod);

      // Sent when either coordinate is non-zero, so (0,5) is sent but (0,0) counts as unset.
      if (Position.Line != 0 || Position.Column != 0)
        sb.AppendFormat(" -Pos {0},{1}", Position.Line, Position.Column);

      if (!String.IsNullOrEmpty(BlockUrl))
      {
        // Only one leading slash is stripped: "/RAPID/T1/M1" becomes "RAPID/T1/M1".
        string url = BlockUrl;
        if (url.StartsWith("/"))
          url = url.Substring(1);

        sb.AppendFormat(" -URL {0}", url);
      }

      if (StackFrame != 0)
        sb.AppendFormat(" -Stack {0}", StackFrame);

      if (Recursive)
        sb.Append(" -Recursive");

      // Local counts 1 and global 2: both on gives 3 and is omitted, only global gives -Visi 2,
      // neither gives -Visi 0.
      int vis = (LocalVisibility ? 1 : 0) + (GlobalVisibility ? 2 : 0);
      if (vis != 3)
        sb.AppendFormat(" -Visi {0}", vis);

      if (OnlyUsed)
        sb.Append(" -OnlyUsed");

      sb.Append(" -Output " + ((int)output).ToString());

      if (NoShared)
        sb.Append(" -NoShared");

      return sb.ToString();
    }

    /// <summary>
    /// view, vartyp, recursive, onlyused and skipshared are always present, and symtyp may repeat.
    /// Values are appended as they stand, with no escaping here.
    /// </summary>
    internal string GetRwsArgs()
    {
      var args = new System.Collections.Generic.List<string>();

      args.Add("view=" + GetRwsView());

      args.Add("vartyp=" + GetRwsVartyp());

      if (!string.IsNullOrEmpty(BlockUrl))
      {
        // Trim strips slashes at both ends, unlike GetPropArgs: "/RAPID/T1/" becomes "RAPID/T1".
        args.Add("blockurl=" + BlockUrl.Trim('/'));
      }

      args.Add("recursive=" + (Recursive ? "true" : "false"));

      // posl=PositionL
      // posc=PositionC
      if (Position.Line != 0 || Position.Column != 0)
      {
        args.Add("posl=" + Position.Line.ToString());
        args.Add("posc=" + Position.Column.ToString());
      }

      // stack=StackFrame
      if (StackFrame != 0)
      {
        args.Add("stack=" + StackFrame.ToString());
      }

      args.Add("onlyused=" + (OnlyUsed ? "true" : "false"));
      args.Add("skipshared=" + (NoShared ? "true" : "false"));

      // regexp=RegularExpression
      if (!String.IsNullOrEmpty(RegEx))
      {
        args.Add("regexp=" + RegEx);
      }

      // symtyp=SymbolType
      foreach (var s in GetRwsSymtyps())
      {
        args.Add("symtyp=" + s);
      }

      // dattyp=DataType
      if (!string.IsNullOrEmpty(DataType))
      {
        args.Add("dattyp=" + GetRwsDattyp());
      }

      // key=Classification
      if ((int) ClassificationKey > 0)
      {
        args.Add(string.Format("key={0}", (int) ClassificationKey));
      }

      // Each enabled visibility adds its own pair, so both on gives two visib pairs and both off
      // gives none.
      if (GlobalVisibility)
      {
        args.Add("visib=global");
      }

      if (LocalVisibility)
      {
        args.Add("visib=local");
      }

      return String.Join("&", args);
    }

    private string GetRwsDattyp()
    {
      // Strips slashes at both ends, so "/RAPID/num" and "RAPID/num" both become "RAPID/num".
      return DataType.Trim('/');
    }

    /// <summary>
    /// Any search method other than these three throws ArgumentException, which aborts GetRwsArgs.
    /// </summary>
    private string GetRwsView()
    {
      switch (SearchMethod)
      {
        case RobSymbolSearchMethod.Block:
          return "block";

        case RobSymbolSearchMethod.Scope:
          return "scope";

        case RobSymbolSearchMethod.Stack:
          return "stack";

        default:
          throw new ArgumentException();
      }
    }

    private string GetRwsVartyp()
    {
      return "any";
    }

    /// <summary>
    /// Gives just "any" when all bits of All are set; otherwise adds one code per flag whose bits
    /// are all present, in this fixed order.
    /// </summary>
    private System.Collections.Generic.List<string> GetRwsSymtyps()
    {
      if ((SymbolTypes & RobSymbolType.All) == RobSymbolType.All)
      {
        return new System.Collections.Generic.List<string> { "any" };
      }

      var symtyps = new System.Collections.Generic.List<string>();
      if ((SymbolTypes & RobSymbolType.Alias) == RobSymbolType.Alias)
      {
        symtyps.Add("ali");
      }
      if ((SymbolTypes & RobSymbolType.Atomic) == RobSymbolType.Atomic)
      {
        symtyps.Add("atm");
      }
      if ((SymbolTypes & RobSymbolType.Constant) == RobSymbolType.Constant)
      {
        symtyps.Add("con");
      }
      if ((SymbolTypes & RobSymbolType.For) == RobSymbolType.For)
      {
        symtyps.Add("for");
      }
      if ((SymbolTypes & RobSymbolType.Function) == RobSymbolType.Function)
      {
        symtyps.Add("fun");
      }
      if ((SymbolTypes & RobSymbolType.Label) == RobSymbolType.Label)
      {
        symtyps.Add("lab");
      }
      if ((SymbolTypes & RobSymbolType.Module) == RobSymbolType.Module)
      {
        symtyps.Add("mod");
      }
      if ((SymbolTypes & RobSymbolType.Parameter) == RobSymbolType.Parameter)
      {
        symtyps.Add("par");
      }
      if ((SymbolTypes & RobSymbolType.Persistent) == RobSymbolType.Persistent)
      {
        symtyps.Add("per");
      }
      if ((SymbolTypes & RobSymbolType.Procedure) == RobSymbolType.Procedure)
      {
        symtyps.Add("prc");
      }
      if ((SymbolTypes & RobSymbolType.Record) == RobSymbolType.Record)
      {
        symtyps.Add("rec");
      }
      if ((SymbolTypes & RobSymbolType.RecordComponent) == RobSymbolType.RecordComponent)
      {
        symtyps.Add("rcp");
      }
      if ((SymbolTypes & RobSymbolType.Task) == RobSymbolType.Task)
      {
        symtyps.Add("tsk");
      }
      if ((SymbolTypes & RobSymbolType.Trap) == RobSymbolType.Trap)
      {
        symtyps.Add("trp");
      }
      if ((SymbolTypes & RobSymbolType.Variable) == RobSymbolType.Variable)
      {
        symtyps.Add("var");
      }
      // Technically this might not be needed anymore since API 7.5 supports "any" symtypes,
      // but until that gets wider adoption we'll keep this old workaround.
      if (symtyps.Count == 0)
      {
        // Ensures the request still carries one symtyp pair when no flag matched.
        symtyps.Add("udef");
      }
      return symtyps;
    }
  }
}
