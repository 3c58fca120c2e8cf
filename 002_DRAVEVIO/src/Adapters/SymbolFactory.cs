/*
 * Converts RobApi RAPID symbol records into RapidSymbolData objects, either one at a time through
 * the static Create methods or gathered into a list through AddRapidSymbolDataFactory and ToList.
 * The one-argument Create builds the symbol URL from the record's own Url and forwards to the
 * two-argument Create. That method copies the name and type, then casts the record to its concrete
 * subtype. From the subtype it picks the matching properties object and type URL, plus dimensions
 * for constants, variables and persistents.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;

namespace Adapters
{
  /// <summary>An internal class for the symbol factory.</summary>
  public class SymbolFactory
  {
    // Member fields
    private List<RapidSymbolData> _pList;    

    // Constructors etc.
    public SymbolFactory()
    {
      this._pList = new List<RapidSymbolData>();
    }

    // Methods
    public List<RapidSymbolData> ToList()
    {
      // Returns the live list, not a copy, so symbols added afterwards also show up in a list
      // already returned.
      return this._pList;
    }

    public void AddRapidSymbolDataFactory(RobSymbol rsSymbol)
    {
      this._pList.Add(SymbolFactory.Create(rsSymbol));
    }

    public static RapidSymbolData Create(RobSymbol pRobSymbol)
    {
      // The URL passed on is built by BlockUrl.Create from the record's Url string.
      return SymbolFactory.Create(pRobSymbol, BlockUrl.Create(pRobSymbol.Url));
    }

    /// <summary>
    /// Taking symbolUrl as a parameter lets a caller supply the symbol's URL instead of deriving it
    /// from rsSymbol.Url.
    /// </summary>
    public static RapidSymbolData Create(RobSymbol rsSymbol, Url symbolUrl)
    {
      RapidSymbolData rapidSymbolData = new RapidSymbolData();
      rapidSymbolData.Name = rsSymbol.Name;
      // SymbolTypes comes from a plain numeric cast of RobSymbolType, so it matches the switch
      // below only while both enums keep the same values.
      rapidSymbolData.Type = (SymbolTypes)rsSymbol.Type;
      rapidSymbolData.Url = symbolUrl;
      // The switch tests the RobApi type, not the cast SymbolTypes. A type outside these eight
      // cases leaves SymbolProperties, TypeUrl and Dim at their defaults.
      switch (rsSymbol.Type)
      {
        case RobSymbolType.Atomic:
          // Each case casts to the subclass named by the type tag. If a record's tag and runtime
          // class disagree, the cast throws InvalidCastException.
          RobSymbolAtomic robSymbolAtomic = (RobSymbolAtomic)rsSymbol;
          rapidSymbolData.SymbolProperties = new AtomicProperties(rapidSymbolData.Type, robSymbolAtomic.TypeUrl, robSymbolAtomic.DataType);
          rapidSymbolData.TypeUrl = BlockUrl.Create(robSymbolAtomic.TypeUrl);
          break;
        case RobSymbolType.Record:
          RobSymbolRecord robSymbolRecord = (RobSymbolRecord)rsSymbol;
          rapidSymbolData.SymbolProperties = new RecordProperties(rapidSymbolData.Type, robSymbolRecord.Local);
          // Record symbols read no TypeUrl from the RobApi object, so their type URL is built from
          // an empty string.
          rapidSymbolData.TypeUrl = BlockUrl.Create(string.Empty);
          break;
        case RobSymbolType.Alias:
          RobSymbolAlias robSymbolAlias = (RobSymbolAlias)rsSymbol;
          rapidSymbolData.SymbolProperties = new AliasProperties(rapidSymbolData.Type, robSymbolAlias.Local, robSymbolAlias.TypeUrl, robSymbolAlias.DataType);
          rapidSymbolData.TypeUrl = BlockUrl.Create(robSymbolAlias.TypeUrl);
          break;
        case RobSymbolType.RecordComponent:
          RobSymbolRecordComponent robSymbolRecordComponent = (RobSymbolRecordComponent)rsSymbol;
          rapidSymbolData.SymbolProperties = new RecordComponentProperties(rapidSymbolData.Type, robSymbolRecordComponent.TypeUrl, robSymbolRecordComponent.DataType);
          rapidSymbolData.TypeUrl = BlockUrl.Create(robSymbolRecordComponent.TypeUrl);
          break;
        case RobSymbolType.Constant:
          RobSymbolConstant robSymbolConstant = (RobSymbolConstant)rsSymbol;
          rapidSymbolData.SymbolProperties = new ConstantProperties(rapidSymbolData.Type, robSymbolConstant.Local, robSymbolConstant.TypeUrl, robSymbolConstant.DataType);
          rapidSymbolData.TypeUrl = BlockUrl.Create(robSymbolConstant.TypeUrl);
          // Only constants, variables and persistents copy Dimensions into Dim.
          rapidSymbolData.Dim = robSymbolConstant.Dimensions;
          break;
        case RobSymbolType.Variable:
          RobSymbolVariable robSymbolVariable = (RobSymbolVariable)rsSymbol;
          rapidSymbolData.SymbolProperties = new VariableProperties(rapidSymbolData.Type, robSymbolVariable.Local, robSymbolVariable.TypeUrl, robSymbolVariable.DataType);
          rapidSymbolData.TypeUrl = BlockUrl.Create(robSymbolVariable.TypeUrl);
          rapidSymbolData.Dim = robSymbolVariable.Dimensions;
          break;
        case RobSymbolType.Persistent:
          RobSymbolPersistent robSymbolPersistent = (RobSymbolPersistent)rsSymbol;
          // Persistents also pass TaskPers, a flag that no other case forwards.
          rapidSymbolData.SymbolProperties = new PersistentProperties(rapidSymbolData.Type, robSymbolPersistent.Local, robSymbolPersistent.TaskPers, robSymbolPersistent.TypeUrl, robSymbolPersistent.DataType);
          rapidSymbolData.TypeUrl = BlockUrl.Create(robSymbolPersistent.TypeUrl);
          rapidSymbolData.Dim = robSymbolPersistent.Dimensions;
          break;
        case RobSymbolType.Parameter:
          RobSymbolParameter robSymbolParameter = (RobSymbolParameter)rsSymbol;
          rapidSymbolData.SymbolProperties = new ParameterProperties(rapidSymbolData.Type, robSymbolParameter.TypeUrl, robSymbolParameter.DataType);
          rapidSymbolData.TypeUrl = BlockUrl.Create(robSymbolParameter.TypeUrl);
          break;
      }
      return rapidSymbolData;
    }
  }
}
