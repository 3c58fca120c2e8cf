using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
  public class InstructionArgumentType
  {

      public int Alternative;
      public string Name;
      public string Type;
      public bool Optional;
      internal string Url;
      public ArgumentReferenceType ReferenceType;
      internal int Argument;

      internal InstructionArgumentType()
      {
          Argument = 0;
          Alternative = 0;
      }
  }
  
  
  /// <summary>
  /// Provides access to information of how an instruction type is defined.
  /// </summary>
  public class InstructionType
  {
    protected string m_strReturnType;
    protected string m_strName;
    InstructionArgumentType[] m_arrArguments;
    
    public virtual string Name
    {
      get { 
        return m_strName; 
      }
    }

    public virtual InstructionArgumentType[] Arguments
    {
      get {
        return m_arrArguments;
      }
    }

    public InstructionArgumentType GetArgument(string name)
    {
      foreach (InstructionArgumentType arg in Arguments)
      {
        if (arg.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
        {
          return arg;
        }
      }
      return null;
    }

    /// <summary>
    /// Constructor, creates an instance from an XML definition, or an empty instance if none is given.
    /// </summary>
    public InstructionType(XmlNode xmlNode)
    {
      // Initialize members
      m_strReturnType = "";
      m_strName = "";
      m_arrArguments = null;

      // Ignore null
      if (xmlNode == null)
      {
        return;
      }

      // Get name of instruction type
      m_strName = xmlNode.Attributes["name"].Value;
      XmlAttribute xmlReturn = xmlNode.Attributes["return"];
      if (xmlReturn != null)
      {
        m_strReturnType = xmlReturn.Value;
      }

      try
      {
        XmlElement xmlElement;
        InstructionArgumentType arg;
        InstructionArgumentType alt;
        // Loop through all argument
        List<InstructionArgumentType> lstArgumentDefinition = new List<InstructionArgumentType>();
        foreach (XmlNode xmlArgument in xmlNode.ChildNodes)
        {
          xmlElement = xmlArgument as XmlElement;
          if (xmlElement != null)
          {
            // Add argument to tag list
            arg = new InstructionArgumentType();
            arg.Name = xmlElement.GetAttribute("name");
            arg.Optional = xmlElement.HasAttribute("optional") && xmlElement.GetAttribute("optional") == "true";
            arg.Type = xmlElement.GetAttribute("type");
            arg.Argument = int.Parse(xmlElement.GetAttribute("number"));
            lstArgumentDefinition.Add(arg);
            // loop through alternatives; each is listed after its argument, whose Alternative counts them
            foreach (XmlNode xmlAlternative in xmlArgument.ChildNodes)
            {
              xmlElement = xmlAlternative as XmlElement;
              if (xmlElement != null)
              {
                alt = new InstructionArgumentType();
                alt.Name = xmlElement.Attributes["name"].Value;
                alt.Optional = xmlElement.HasAttribute("optional") && xmlElement.Attributes["optional"].Value == "true";
                alt.Type = xmlElement.Attributes["type"].Value;
                alt.Argument = int.Parse(xmlElement.GetAttribute("number"));
                alt.Alternative = ++arg.Alternative;
                lstArgumentDefinition.Add(alt);
              }
            }

          }
        }
        m_arrArguments = new InstructionArgumentType[lstArgumentDefinition.Count];
        {
          int index = 0;
          foreach (InstructionArgumentType argument in lstArgumentDefinition)
          {
            m_arrArguments[index++] = argument;
          }
        }
      }
      catch
      {
        // Ignore exception
      }
    }


    /// <summary>
    /// Creates an XML node accordning to the definition.
    /// </summary>
    public virtual bool SetXmlDefinition(XmlDocument xmlDocument, ref XmlElement xmlElement)
    {
      XmlAttribute xmlAttribute = xmlDocument.CreateAttribute("name");
      xmlAttribute.Value = m_strName;
      xmlElement.Attributes.Append(xmlAttribute);

      xmlAttribute = xmlDocument.CreateAttribute("return");
      xmlAttribute.Value = m_strReturnType;
      xmlElement.Attributes.Append(xmlAttribute);

      if (Arguments == null)
      {
        return false;
      }
      XmlElement xmlArgument;
      foreach (InstructionArgumentType def in Arguments)
      {
        try
        {
          xmlArgument = xmlDocument.CreateElement("Argument");
          xmlAttribute = xmlDocument.CreateAttribute("name");
          xmlAttribute.Value = def.Name;
          xmlArgument.Attributes.Append(xmlAttribute);
          xmlAttribute = xmlDocument.CreateAttribute("type");
          xmlAttribute.Value = def.Type;
          xmlArgument.Attributes.Append(xmlAttribute);
          xmlAttribute = xmlDocument.CreateAttribute("number");
          xmlAttribute.Value = def.Argument.ToString();
          xmlArgument.Attributes.Append(xmlAttribute);
          if (def.Optional)
          {
            xmlAttribute = xmlDocument.CreateAttribute("optional");
            xmlAttribute.Value = "true";
            xmlArgument.Attributes.Append(xmlAttribute);
          }
          xmlElement.AppendChild(xmlArgument);
        }
        catch (System.Exception exception)
        {
          Log.Exception(exception);
        }
      }
      return true;
    }

    /// <summary>
    /// Gets definition of instruction. This is a string matching the RAPID declaration in the head of the file.
    /// For example &quot;OffsL (\ConstPointName, Point, \WObj | \TaskName, Distance, \Inhold, Tool, \MTool, WObj, \MWObj) : Cart&quot;
    /// </summary>
    public string GetDefinition() 
    {
      string strReturn = m_strName;

      // Handle instruction that has a return parameter
      if(m_strReturnType.Length > 0 )
      {
        strReturn += " (";
      }
      // Instruction does not have a return parameter, but some variables
      else if (Arguments.Length > 0 )
      {
        strReturn += " ";
      }

      // First parameter in a list of parameters
      bool firstParameter = true;
      // Walk through all own definitions
      foreach (InstructionArgumentType definition in Arguments)
      {
        // Handle optional parameters
        if (definition.Optional)
        {
          strReturn += " \\";
        } // Note: If not firstparameter handle parameter delimters
        else if (! firstParameter)
        {
          strReturn += ", ";
        }
        // First parameter do not have a delimiter
        firstParameter = false;
        // Add parameter name
        strReturn += definition.Name;
      }
      // Add return parameter, if any
      if(m_strReturnType.Length > 0 )
      {
        strReturn = strReturn + ") : " + m_strReturnType;
      }
      return strReturn;
    }
  }
}
