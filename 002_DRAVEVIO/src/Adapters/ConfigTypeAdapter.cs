/*
 * Exposes one configuration type of the controller: its attributes, their types and limits, and
 * its instances, which can be created, deleted, read and written. Every call blocks on the
 * connection and rethrows failures through ExceptionManager.Create. Metadata queries fetch the
 * retained type using URL segment 3 and the URL's last part, while instance edits use segments 3
 * and 4, so the two agree only when segment 4 is the last part. GetAttributeValue first calls
 * GetAttributeType for the attribute's type and then picks a typed read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Retained;

namespace Adapters
{
  internal class ConfigTypeAdapter : Adapter
  {
    public ConfigTypeAdapter(ControllerInternal ctrl, DRAVEVIO.Robotics.Url url) : base(ctrl,url)
    {
    }

    public TypeCode GetAttributeType(string name)
    {
      try
      {
        // The retained type is fetched again on every call. Splitting "a/b/c/D/T" on '/' gives
        // segment 3 = "D". A URL with fewer than four segments throws IndexOutOfRangeException,
        // which the catch converts like any other failure.
        RobRetainedCfgType ty = Connection.GetRetained().GetCfgType(_url.ToString().Split('/')[3], _url.LastPartAsName).Result;
        return (ConvertToTypeCode(ty.Attributes[name].Type));
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    /// <summary>
    /// Maps a controller attribute type to a .NET TypeCode. CLI_SHORT and CLI_WORD both become
    /// Int16, CLI_BOOL and CLI_C99_BOOL both become Boolean, and any type not listed falls through
    /// to Object.
    /// </summary>
    public TypeCode ConvertToTypeCode(RobCliType type)
    {
      switch (type)
      {
        case RobCliType.CLI_CHAR:
          return TypeCode.Char;
        case RobCliType.CLI_STRING:
          return TypeCode.String;
        case RobCliType.CLI_SHORT:
        case RobCliType.CLI_WORD:
          return TypeCode.Int16;
        case RobCliType.CLI_LONG:
          return TypeCode.Int32;
        case RobCliType.CLI_FLOAT:
          return TypeCode.Single;
        case RobCliType.CLI_BOOL:
        case RobCliType.CLI_C99_BOOL:
          return TypeCode.Boolean;
        case RobCliType.CLI_BYTE:
          return TypeCode.Byte;
        case RobCliType.CLI_ULONG:
          return TypeCode.UInt32;
        case RobCliType.CLI_USHORT:
          return TypeCode.UInt16;
      }
      return TypeCode.Object;
    }

    public bool InstanceIsReadOnly(ulong id)
    {
      try
      {
        // Linear scan of the retained instances: the first instance whose id equals the argument
        // decides the result.
        RobRetainedCfgType ty = Connection.GetRetained().GetCfgType(_url.ToString().Split('/')[3], _url.LastPartAsName).Result;
        foreach(RobRetainedCfgInstance inst in ty.Instances)
        {
          if (inst.InstanceId.Equals(id))
          {
            return inst.ReadOnly;
          }
        }
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
      // Reached only when no instance matched. Because this line is outside the try, the coded
      // exception is not rewrapped by the catch above.
      throw DRAVEVIO.Robotics.ExceptionManager.Create(0xC004A405);
    }

    public ulong Create(string name)
    {
      try
      {
        // Returns the id the connection assigns to the new default instance. Segment 4 of the URL
        // is passed where the metadata calls use the last part.
        return Connection.Configuration.CreateDefaultInstance(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], name).Result; ;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public void Delete(ulong id)
    {
      try
      {
        Connection.Configuration.DeleteInstance(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public void SetAttributeValue(ulong id, string name, int index, object value)
    {
      try
      {
        Connection.Configuration.SetAttributeValue(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id, name, index, value).Wait();
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public object GetAttributeValue(ulong id, string name, int index)
    {
      try
      {
        // Only Boolean, String, Int16, Int32 and Single get a typed read. Char, Byte, UInt16,
        // UInt32 and Object fall through to the untyped read below. Each call makes two round
        // trips, one for the type and one for the value.
        switch (GetAttributeType(name))
        {
          case TypeCode.Boolean:
            return Connection.Configuration.GetAttributeValue<bool>(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name, false).Result;
          case TypeCode.String:
            return Connection.Configuration.GetAttributeValue<string>(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name, false).Result;
          case TypeCode.Int16:
            return Connection.Configuration.GetAttributeValue<short>(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name, false).Result;
          case TypeCode.Int32:
            return Connection.Configuration.GetAttributeValue<int>(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name, false).Result;
          case TypeCode.Single:
            return Connection.Configuration.GetAttributeValue<float>(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name, false).Result;
        }
        return Connection.Configuration.GetAttributeValue<object>(_url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name, false).Result;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    /// <summary>
    /// Compares names with an ordinal, case-insensitive comparison and returns the first match's
    /// id. Failures from GetInstances arrive here already converted.
    /// </summary>
    public ulong GetInstance(string name)
    {
      foreach (CfgInstance inst in GetInstances())
      {
        if (inst.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
        {
          return inst.Id;
        }
      }
      // Returned when no instance matches, so callers must compare against this value rather than
      // expect an exception.
      return 0xffffffff;
    }

    public List<CfgInstance> GetInstances()
    {
      try
      {
        RobRetainedCfgType ty = Connection.GetRetained().GetCfgType(_url.ToString().Split('/')[3], _url.LastPartAsName).Result;
        CfgInstanceFactory fac = new CfgInstanceFactory();
        // A null retained type yields an empty list instead of an error.
        if (ty!=null)
        {
          foreach (RobRetainedCfgInstance inst in ty.Instances)
          {
            fac.AddInstanceItemFactory(inst);
          }
        }
        return (fac.ToList());
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public List<string> GetAttributes()
    {
      try
      {
        RobRetainedCfgType ty = Connection.GetRetained().GetCfgType(_url.ToString().Split('/')[3], _url.LastPartAsName).Result;
        List<string> attList = new List<string>();
        if (ty!=null)
        {
          foreach (RobRetainedCfgAttribute att in ty.Attributes)
          {
            attList.Add(att.Name);
          }
        }
        return attList;
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }

    public CfgAttributeInfo GetAttributeInfo(string name)
    {
      try
      {
        RobRetainedCfgType ty = Connection.GetRetained().GetCfgType(_url.ToString().Split('/')[3], _url.LastPartAsName).Result;
        // A null retained type makes these reads throw, which the catch converts. All five fields
        // are copied from the same attribute entry.
        return new CfgAttributeInfo
        {
          Mandatory = ty.Attributes[name].Mandatory,
          Size = ty.Attributes[name].Number,
          Max = ty.Attributes[name].Maximum,
          Min = ty.Attributes[name].Minimum,
          Initial = ty.Attributes[name].Default
        };
      }
      catch (Exception e)
      {
        throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
      }
    }
  }
}
