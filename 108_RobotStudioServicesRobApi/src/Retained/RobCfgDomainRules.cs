/*
 * Turns CFG rules XML into a tree of read-only rule objects, plus a separate store of template
 * names. RobCfgDomainRules.AddRules parses a rules document and builds one RobCfgTypeRules per
 * Type element; each of those builds RobCfgParameterRules, which in turn build value lists, lookup
 * values, filters and quantity data from their child elements. Every constructor reads attributes
 * without a namespace and child elements in the "urn:dravevio-robotics-cfg-rules" namespace, and
 * resolves resource IDs to display text through the RobCfgTexts indexer. Filter groups and filter
 * lookups can contain each other, so filter trees nest as deeply as the XML does. RobCfgTemplates
 * holds template names and label parameters per domain/type pair and is filled through
 * AddTemplateInfo.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi.Retained
{
    /// <summary>
    /// Holds every type rule of one CFG domain, merged from one or more rules documents passed to
    /// AddRules.
    /// </summary>
    public class RobCfgDomainRules
    {        
        /// <summary>
        /// Looks up type rules by cfgName with case ignored, so "Foo" and "FOO" are the same type.
        /// Only the first type registered under a name is kept.
        /// </summary>
        private Dictionary<string, RobCfgTypeRules> _typeRulesDict = new Dictionary<string, RobCfgTypeRules>(System.StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keeps type rules in the order they were added, so AllTypeRules follows document order;
        /// the dictionary is used only for lookup.
        /// </summary>
        private List<RobCfgTypeRules> _typeRules = new List<RobCfgTypeRules>();
        /// <summary>
        /// The version of the CFG rules used for parsing. This is automatically set to the latest version supported by the current assembly.
        /// </summary>
        public const string LatestVersion = "1.3";

        /// <summary>
        /// Can be called more than once. Each call overwrites LocalizedName and Version with the
        /// values from the latest document, while type rules build up across calls. Types are added
        /// one at a time, so if a later Type element throws, the types before it in the same
        /// document stay registered.
        /// </summary>
        internal void AddRules(RobCfgTexts texts, string rulesXml)
        {
            // Child elements are matched in this namespace; attributes are read unqualified. The
            // name of the root element is never checked.
            XNamespace ns = "urn:dravevio-robotics-cfg-rules";
            var xDoc = XDocument.Parse(rulesXml);
            // resourceID and cfgRulesVersion must both be present on the root, because reading
            // Value on a missing attribute throws NullReferenceException.
            LocalizedName = texts[xDoc.Root.Attribute("resourceID").Value];
            Version = xDoc.Root.Attribute("cfgRulesVersion").Value;
            foreach (var typeElem in xDoc.Root.Elements(ns + "Type"))
            {
                // The type rules are built before the duplicate check. A duplicate Type element is
                // therefore still parsed in full, and any exception it raises still ends the call.
                RobCfgTypeRules typeRules = new RobCfgTypeRules(texts, typeElem);
                // Keeps the first occurrence of a cfgName, compared with case ignored. A later
                // Type with the same name, in this document or in a later call, is dropped.
                if (!_typeRulesDict.TryGetValue(typeElem.Attribute("cfgName").Value, out _))
                {
                    _typeRulesDict.Add(typeElem.Attribute("cfgName").Value, typeRules);
                    _typeRules.Add(typeRules);
                }
            }
        }

        public string LocalizedName { get; private set; }
        public string Version { get; private set; }
        /// <summary>
        /// Returns null when no type has that name. The lookup ignores case, so "abc" finds a type
        /// registered as "ABC". A null argument makes the dictionary throw ArgumentNullException.
        /// </summary>
        public RobCfgTypeRules GetTypeRules(string type)
        {
            RobCfgTypeRules rules = null;
            _typeRulesDict.TryGetValue(type, out rules);
            return rules;
        }

        /// <summary>
        /// Yields types in the order they were first added across all AddRules calls.
        /// </summary>
        public IEnumerable<RobCfgTypeRules> AllTypeRules { get { return _typeRules; } }
    }

    /// <summary>
    /// Rules for one CFG type: its display name, help text, whether instances may be added or
    /// removed, whether instances are shown, and its parameter rules.
    /// </summary>
    public class RobCfgTypeRules
    {
        public RobCfgTypeRules(RobCfgTexts texts, XElement elem)
        {
            XNamespace ns = "urn:dravevio-robotics-cfg-rules";
            LocalizedName = texts[elem.Attribute("resourceID").Value];
            XAttribute helpAttr = elem.Attribute("helpID");
            // helpID is optional. When it is missing or empty, HelpText is "" and no text lookup
            // happens.
            HelpText = helpAttr != null && !string.IsNullOrEmpty(helpAttr.Value) ? texts[helpAttr.Value] : "";
            CfgName = elem.Attribute("cfgName").Value;
            // Exact, case-sensitive match, so "True" gives false. This differs from the userEdit
            // attributes below, which are lowercased before comparison.
            AddRemoveInstances = elem.Attribute("addRemoveInstances").Value == "true";
            // Any value other than exactly "showAll", including an unknown one, gives NoShow. A
            // missing attribute throws.
            InstanceVisibility = elem.Attribute("instanceVisibility").Value == "showAll" ? RobCfgInstanceVisibility.ShowAll : RobCfgInstanceVisibility.NoShow;
            // Parameter rules keep the document order of the Parameter children. A type with none
            // gets an empty collection, not null.
            ParameterRules = new ReadOnlyCollection<RobCfgParameterRules>(elem.Elements(ns + "Parameter").Select(e => new RobCfgParameterRules(texts, e)).ToList());
        }

        public string LocalizedName { get; private set; }
        public string HelpText { get; private set; }
        public string CfgName { get; private set; }
        public RobCfgInstanceVisibility InstanceVisibility { get; private set; }
        public bool AddRemoveInstances { get; private set; }
        public ReadOnlyCollection<RobCfgParameterRules> ParameterRules { get; private set; }
    }

    public class RobCfgParameterRules
    {
        /// <summary>
        /// Rules for one parameter. cfgName, resourceID, userInput, modifyOptions and parameterType
        /// are required. Every optional part stays null when its element is absent.
        /// </summary>
        public RobCfgParameterRules(RobCfgTexts texts, XElement elem)
        {
            XNamespace ns = "urn:dravevio-robotics-cfg-rules";
            CfgName = elem.Attribute("cfgName").Value;
            var localizedNameAttr = elem.Attribute("resourceID");
            // resourceID must exist, but if its text is not found in texts the name falls back to
            // CfgName. For example, cfgName "Speed" with an unknown resource ID gives
            // LocalizedName "Speed".
            LocalizedName = texts.Contains(localizedNameAttr.Value) ? texts[localizedNameAttr.Value] : CfgName;
            XAttribute helpAttr = elem.Attribute("helpID");
            HelpText = helpAttr != null && !string.IsNullOrEmpty(helpAttr.Value) ? texts[helpAttr.Value] : "";
            // Only "cfgDefaultOk" gives Default; every other value gives Required.
            UserInput = elem.Attribute("userInput").Value == "cfgDefaultOk" ? RobCfgParameterUserInput.Default : RobCfgParameterUserInput.Required;

            // userVisibility is optional. Only "parPassword" changes UserVisibility; otherwise it
            // keeps the enum's default value.
            if (elem.Attribute("userVisibility")?.Value == "parPassword")
            {
                UserVisibility = RobCfgUserVisibility.Password;
            }

            // An unrecognised modifyOptions throws ArgumentException, which also ends the
            // enclosing AddRules call, as described there.
            switch (elem.Attribute("modifyOptions").Value)
            {
                case "modReadOnly": ModifyOptions = RobCfgParameterModifyOptions.ReadOnly; break;
                case "modRestartProgram": ModifyOptions = RobCfgParameterModifyOptions.RestartProgram; break;
                case "modRestartWarm": ModifyOptions = RobCfgParameterModifyOptions.RestartWarm; break;
                case "modWriteEnabled": ModifyOptions = RobCfgParameterModifyOptions.WriteEnabled; break;
                default: throw new System.ArgumentException();
            }
            // Accepts exactly six type names, case-sensitive; any other value throws
            // ArgumentException in the same way as modifyOptions.
            switch (elem.Attribute("parameterType").Value)
            {
                case "typeBoolean": Type = RobCfgParameterType.Boolean; break;
                case "typeInteger": Type = RobCfgParameterType.Integer; break;
                case "typeFloat": Type = RobCfgParameterType.Float; break;
                case "typeStringNormal": Type = RobCfgParameterType.StringNormal; break;
                case "typeStringRAPID": Type = RobCfgParameterType.StringRAPID; break;
                case "typeStringFile": Type = RobCfgParameterType.StringFile; break;
                default: throw new System.ArgumentException();
            }
            // When no LookupParameterValue elements exist, ParameterLookupList stays null instead
            // of becoming an empty collection, so callers must check for null. ListValueList works
            // the same way.
            var lookupLists = elem.Elements(ns + "LookupParameterValue");
            if (lookupLists.Any()) ParameterLookupList = lookupLists.Select(p => new RobCfgLookupParameterValue(p)).ToList().AsReadOnly();
            var lists = elem.Elements(ns + "ListValue");
            if (lists.Any()) ListValueList = lists.Select(l => new RobCfgParameterValueList(texts, l)).ToList().AsReadOnly();
            // Element returns only the first match, so a second DisplayFilter under the same
            // parameter is ignored. This holds for each single filter and for QuantityData below.
            var df = elem.Element(ns + "DisplayFilter");
            if (df != null) DisplayFilter = new RobCfgParameterFilter(df);
            var dfg = elem.Element(ns + "DisplayFilterGroup");
            if (dfg != null) DisplayFilterGroup = new RobCfgParameterFilterGroup(dfg);
            var dfl = elem.Element(ns + "DisplayFilterLookup");
            if (dfl != null) DisplayFilterLookup = new RobCfgParameterFilterLookup(dfl);
            var inf = elem.Element(ns + "InputFilter");
            if (inf != null) InputFilter = new RobCfgParameterFilter(inf);
            var infg = elem.Element(ns + "InputFilterGroup");
            if (infg != null) InputFilterGroup = new RobCfgParameterFilterGroup(infg);
            var infl = elem.Element(ns + "InputFilterLookup");
            if (infl != null) InputFilterLookup = new RobCfgParameterFilterLookup(infl);
            var qd = elem.Element(ns + "QuantityData");
            // A QuantityData element with no child still creates an object, whose Quantity and
            // Unit keep their enum defaults.
            if (qd != null) QuantityData = new RobCfgQuantityData(qd);
        }

        public string LocalizedName { get; private set; }
        public string HelpText { get; private set; }
        public string CfgName { get; private set; }
        public RobCfgParameterUserInput UserInput { get; private set; }
        public RobCfgParameterType Type { get; private set; }
        public RobCfgParameterModifyOptions ModifyOptions { get; private set; }
        public ReadOnlyCollection<RobCfgLookupParameterValue> ParameterLookupList { get; private set; }
        public ReadOnlyCollection<RobCfgParameterValueList> ListValueList { get; private set; }
        public RobCfgParameterFilter DisplayFilter { get; private set; }
        public RobCfgParameterFilterGroup DisplayFilterGroup { get; private set; }
        public RobCfgParameterFilterLookup DisplayFilterLookup { get; private set; }
        public RobCfgParameterFilter InputFilter { get; private set; }
        public RobCfgParameterFilterGroup InputFilterGroup { get; private set; }
        public RobCfgParameterFilterLookup InputFilterLookup { get; private set; }
        public RobCfgQuantityData QuantityData { get; private set; }

        /// <summary>
        /// If value is filtered (not valid for current robot), still necessary to set value, e.g. protected parameter
        /// </summary>
        public RobCfgUserVisibility UserVisibility { get; private set; }
    }

    /// <summary>
    /// One list of allowed values for a parameter, together with optional filters that decide when
    /// the list applies.
    /// </summary>
    public class RobCfgParameterValueList
    {
        public RobCfgParameterValueList(RobCfgTexts texts, XElement elem)
        {
            XNamespace ns = "urn:dravevio-robotics-cfg-rules";
            // Lowercased first, so "TRUE" and "True" both count as true. A missing userEdit
            // attribute throws.
            UserEdit = elem.Attribute("userEdit").Value.ToLowerInvariant() == "true";
            // EmptyValue items always come before CfgValue items, whatever their order in the XML.
            // For example, <CfgValue>A</CfgValue><EmptyValue/> gives the items [empty, A].
            List<XElement> values = new List<XElement>(elem.Elements(ns + "EmptyValue"));
            values.AddRange(elem.Elements(ns + "CfgValue"));
            // Items are built in the order of that combined list, each one resolving its own
            // resourceID.
            Items = values.Select(e => new RobCfgParameterValue(e, texts)).ToList().AsReadOnly();
            var df = elem.Element(ns + "ListValueFilter");
            if (df != null) ListValueFilter = new RobCfgParameterFilter(df);
            var dfg = elem.Element(ns + "ListValueFilterGroup");
            if (dfg != null) ListValueFilterGroup = new RobCfgParameterFilterGroup(dfg);
            var dfl = elem.Element(ns + "ListValueFilterLookup");
            if (dfl != null) ListValueFilterLookup = new RobCfgParameterFilterLookup(dfl);
        }

        public ReadOnlyCollection<RobCfgParameterValue> Items { get; private set; }
        public bool UserEdit { get; private set; }
        public RobCfgParameterFilter ListValueFilter { get; private set; }
        public RobCfgParameterFilterGroup ListValueFilterGroup { get; private set; }
        public RobCfgParameterFilterLookup ListValueFilterLookup { get; private set; }
    }

    /// <summary>
    /// One allowed value: the raw text that is stored, plus optional display text and a hidden
    /// flag.
    /// </summary>
    public class RobCfgParameterValue
    {
        public RobCfgParameterValue(XElement cfgValue, RobCfgTexts texts)
        {
            // XElement.Value joins all text inside the element, so an empty EmptyValue element
            // gives "".
            Value = cfgValue.Value;
            XAttribute localized = cfgValue.Attribute("resourceID");
            // Without a resourceID, LocalizedValue is the empty string rather than the raw Value.
            LocalizedValue = localized != null ? texts[localized.Value] : string.Empty;
            localized = cfgValue.Attribute("userVisibility");
            // userVisibility is optional. Only "valHidden" sets Hidden; otherwise UserVisibility
            // keeps the enum's default.
            if (localized?.Value == "valHidden")
            {
                UserVisibility = RobCfgUserVisibility.Hidden;
            }
        }

        public string Value { get; private set; }
        public string LocalizedValue { get; private set; }

        /// <summary>
        /// If value is filtered (not valid for current robot), still necessary to set value, e.g. protected parameter
        /// </summary>
        public RobCfgUserVisibility UserVisibility { get; private set; }

        /// <summary>
        /// Returns the display text, not Value. A value without a resourceID therefore prints as ""
        /// even when Value has text.
        /// </summary>
        public override string ToString()
        {
            return LocalizedValue;
        }
    }

    /// <summary>
    /// Names a parameter by domain, type and parameter cfg name, with a userEdit flag and optional
    /// filters. All four attributes are required.
    /// </summary>
    public class RobCfgLookupParameterValue
    {
        public RobCfgLookupParameterValue(XElement elem)
        {
            XNamespace ns = "urn:dravevio-robotics-cfg-rules";
            DomainName = elem.Attribute("domainCfgName").Value;
            TypeName = elem.Attribute("typeCfgName").Value;
            ParameterName = elem.Attribute("parameterCfgName").Value;
            // Lowercased before comparison, as in RobCfgParameterValueList.
            UserEdit = elem.Attribute("userEdit").Value.ToLowerInvariant() == "true";
            var pvf = elem.Element(ns + "ParamValueFilter");
            if (pvf != null) ParamValueFilter = new RobCfgParameterFilter(pvf);
            var pvfg = elem.Element(ns + "ParamValueFilterGroup");
            if (pvfg != null) ParamValueFilterGroup = new RobCfgParameterFilterGroup(pvfg);
            var pvfl = elem.Element(ns + "ParamValueFilterLookup");
            if (pvfl != null) ParamValueFilterLookup = new RobCfgParameterFilterLookup(pvfl);
        }

        public string DomainName { get; private set; }
        public string TypeName { get; private set; }
        public string ParameterName { get; private set; }
        public bool UserEdit { get; private set; }
        public RobCfgParameterFilter ParamValueFilter { get; private set; }
        public RobCfgParameterFilterGroup ParamValueFilterGroup { get; private set; }
        public RobCfgParameterFilterLookup ParamValueFilterLookup { get; private set; }
    }

    /// <summary>
    /// One comparison: the parameter named ParameterCfgName against OperandCfgValue, using Operand.
    /// All three attributes are required.
    /// </summary>
    public class RobCfgParameterFilter
    {
        public RobCfgParameterFilter(XElement elem)
        {
            ParameterCfgName = elem.Attribute("parameterCfgName").Value;
            OperandCfgValue = elem.Attribute("operandCfgValue").Value;
            // Only "valEqual" gives Equal. Any other text, including a misspelling, gives
            // NotEqual.
            Operand = elem.Attribute("operand").Value == "valEqual" ? RobCfgOperand.Equal : RobCfgOperand.NotEqual;
        }

        public string ParameterCfgName { get; private set; }
        public string OperandCfgValue { get; private set; }
        public RobCfgOperand Operand { get; private set; }
    }

    /// <summary>
    /// Combines filters, nested groups and lookup filters under one And/Or condition. Groups can
    /// nest recursively.
    /// </summary>
    public class RobCfgParameterFilterGroup
    {
        public RobCfgParameterFilterGroup(XElement elem)
        {
            XNamespace ns = "urn:dravevio-robotics-cfg-rules";
            // Only "valAnd" gives And; every other value gives Or.
            Condition = elem.Attribute("condition").Value == "valAnd" ? RobCfgCondition.And : RobCfgCondition.Or;
            var filters = elem.Elements(ns + "ConditionFilter");
            // Each of the three collections stays null when the group has no children of that
            // kind. A group with no children at all has three null collections.
            if (filters.Any()) ConditionFilters = filters.Select(c => new RobCfgParameterFilter(c)).ToList().AsReadOnly();
            filters = elem.Elements(ns + "ConditionFilterGroup");
            // Builds nested groups recursively, so the tree depth follows the XML.
            if (filters.Any()) ConditionFilterGroups = filters.Select(c => new RobCfgParameterFilterGroup(c)).ToList().AsReadOnly();
            filters = elem.Elements(ns + "ConditionFilterLookup");
            if (filters.Any()) ConditionFilterLookups = filters.Select(c => new RobCfgParameterFilterLookup(c)).ToList().AsReadOnly();
        }

        public RobCfgCondition Condition { get; private set; }
        public ReadOnlyCollection<RobCfgParameterFilter> ConditionFilters { get; private set; }
        public ReadOnlyCollection<RobCfgParameterFilterGroup> ConditionFilterGroups { get; private set; }
        public ReadOnlyCollection<RobCfgParameterFilterLookup> ConditionFilterLookups { get; private set; }
    }

    /// <summary>
    /// A filter that names a parameter in another domain and type by cfg name, with at most one
    /// nested filter, group and lookup. All four attributes are required.
    /// </summary>
    public class RobCfgParameterFilterLookup
    {
        public RobCfgParameterFilterLookup(XElement elem)
        {
            XNamespace ns = "urn:dravevio-robotics-cfg-rules";
            DomainCfgName = elem.Attribute("domainCfgName").Value;
            TypeCfgName = elem.Attribute("typeCfgName").Value;
            ParameterCfgName = elem.Attribute("parameterCfgName").Value;
            OperandParameterCfgName = elem.Attribute("operandParameterCfgName").Value;
            // Only the first child of each kind is read; any further ones are ignored.
            var cond = elem.Element(ns + "ConditionFilter");
            if (cond != null) ConditionFilter = new RobCfgParameterFilter(cond);
            var condGroup = elem.Element(ns + "ConditionFilterGroup");
            if (condGroup != null) ConditionFilterGroup = new RobCfgParameterFilterGroup(condGroup);
            var condLookup = elem.Element(ns + "ConditionFilterLookup");
            // Builds a nested lookup recursively, so lookups can chain to any depth the XML has.
            if (condLookup != null) ConditionFilterLookup = new RobCfgParameterFilterLookup(condLookup);
        }

        public string DomainCfgName { get; private set; }
        public string TypeCfgName { get; private set; }
        public string ParameterCfgName { get; private set; }
        public string OperandParameterCfgName { get; private set; }
        public RobCfgParameterFilter ConditionFilter { get; private set; }
        public RobCfgParameterFilterGroup ConditionFilterGroup { get; private set; }
        public RobCfgParameterFilterLookup ConditionFilterLookup { get; private set; }
    }

    /// <summary>
    /// Maps the quantity element inside QuantityData to a RobCfgParameterQuantity and a
    /// RobCfgParameterUnit.
    /// </summary>
    public class RobCfgQuantityData
    {
        public RobCfgQuantityData(XElement elem)
        {
            XNamespace ns = "urn:dravevio-robotics-cfg-rules";
            // Descendants includes nested elements. No descendant leaves both properties at their
            // defaults and returns early. More than one descendant, even one nested inside the
            // quantity element, makes SingleOrDefault throw InvalidOperationException.
            var qdataElem = elem.Descendants().SingleOrDefault();
            if (qdataElem == null)
                return;

            // Once a quantity element exists, its unit attribute is required; reading Value on a
            // missing attribute throws.
            string unit = qdataElem.Attribute("unit").Value;
            // Matches the element's local name only, ignoring its namespace. An unknown name
            // leaves both Quantity and Unit at their defaults.
            switch (qdataElem.Name.LocalName)
            {
                case "acceleration":
                    Quantity = RobCfgParameterQuantity.Acceleration;
                    // Unit strings are compared exactly and are case-sensitive. An unmatched unit
                    // sets Quantity but leaves Unit at its default; for example, "length" with
                    // "centimeter" gives Quantity Length and the default Unit.
                    if (unit == "meter per second squared") Unit = RobCfgParameterUnit.MeterPerSecondSquared;
                    break;
                case "angularAcceleration":
                    Quantity = RobCfgParameterQuantity.AngularAcceleration;
                    if (unit == "radian per second squared") Unit = RobCfgParameterUnit.RadianPerSecondSquared;
                    break;
                case "angularVelocity":
                    Quantity = RobCfgParameterQuantity.AngularVelocity;
                    if (unit == "degree per second") Unit = RobCfgParameterUnit.DegreePerSecond;
                    else if (unit == "radian per second") Unit = RobCfgParameterUnit.RadianPerSecond;
                    else if (unit == "revolution per minute") Unit = RobCfgParameterUnit.RevolutionPerMinute;
                    break;
                case "area":
                    Quantity = RobCfgParameterQuantity.Area;
                    if (unit == "square meter") Unit = RobCfgParameterUnit.SquareMeter;
                    break;
                case "capacitance":
                    Quantity = RobCfgParameterQuantity.Capacitance;
                    if (unit == "farad") Unit = RobCfgParameterUnit.Farad;
                    else if (unit == "picofarad") Unit = RobCfgParameterUnit.Picofarad;
                    break;
                case "electricalResistance":
                    Quantity = RobCfgParameterQuantity.ElectricalResistance;
                    if (unit == "ohm") Unit = RobCfgParameterUnit.Ohm;
                    break;
                case "electricCurrent":
                    Quantity = RobCfgParameterQuantity.ElectricCurrent;
                    if (unit == "ampere") Unit = RobCfgParameterUnit.Ampere;
                    break;
                case "electricFieldStrength":
                    Quantity = RobCfgParameterQuantity.ElectricalFieldStrength;
                    if (unit == "volt per meter") Unit = RobCfgParameterUnit.VoltPerMeter;
                    break;
                case "electricPotentialDifference":
                    Quantity = RobCfgParameterQuantity.ElectricalPotentialDifference;
                    if (unit == "volt") Unit = RobCfgParameterUnit.Volt;
                    break;
                case "energy":
                    Quantity = RobCfgParameterQuantity.Energy;
                    if (unit == "joule") Unit = RobCfgParameterUnit.Joule;
                    break;
                case "force":
                    Quantity = RobCfgParameterQuantity.Force;
                    if (unit == "newton") Unit = RobCfgParameterUnit.Newton;
                    else if (unit == "pound-force") Unit = RobCfgParameterUnit.PoundForce;
                    break;
                case "frequency":
                    Quantity = RobCfgParameterQuantity.Frequency;
                    if (unit == "hertz") Unit = RobCfgParameterUnit.Hertz;
                    else if (unit == "radian per second") Unit = RobCfgParameterUnit.RadianPerSecond;
                    break;
                case "inductance":
                    Quantity = RobCfgParameterQuantity.Inductance;
                    if (unit == "henry") Unit = RobCfgParameterUnit.Henry;
                    else if (unit == "millihenry") Unit = RobCfgParameterUnit.Millihenry;
                    break;
                case "ipAddress":
                    Quantity = RobCfgParameterQuantity.IPAddress;
                    if (unit == "dot format") Unit = RobCfgParameterUnit.DotFormat;
                    else if (unit == "hex") Unit = RobCfgParameterUnit.Hex;
                    break;
                case "length":
                    Quantity = RobCfgParameterQuantity.Length;
                    if (unit == "foot") Unit = RobCfgParameterUnit.Foot;
                    else if (unit == "inch") Unit = RobCfgParameterUnit.Inch;
                    else if (unit == "meter") Unit = RobCfgParameterUnit.Meter;
                    else if (unit == "millimeter") Unit = RobCfgParameterUnit.Millimeter;
                    break;
                case "mass":
                    Quantity = RobCfgParameterQuantity.Mass;
                    if (unit == "kilogram") Unit = RobCfgParameterUnit.Kilogram;
                    else if (unit == "pound-mass") Unit = RobCfgParameterUnit.PoundMass;
                    else if (unit == "slug") Unit = RobCfgParameterUnit.Slug;
                    break;
                case "momentOfInertia":
                    Quantity = RobCfgParameterQuantity.MomentOfInertia;
                    if (unit == "kilogram meter squared") Unit = RobCfgParameterUnit.KilogramMeterSquared;
                    break;
                case "motorInducedVoltage":
                    Quantity = RobCfgParameterQuantity.MotorInducedVoltage;
                    if (unit == "volts per radian per second") Unit = RobCfgParameterUnit.VoltPerRadianPerSecond;
                    break;
                case "planeAngle":
                    Quantity = RobCfgParameterQuantity.PlaneAngle;
                    if (unit == "degree") Unit = RobCfgParameterUnit.Degree;
                    else if (unit == "radian") Unit = RobCfgParameterUnit.Radian;
                    break;
                case "power":
                    Quantity = RobCfgParameterQuantity.Power;
                    if (unit == "watt") Unit = RobCfgParameterUnit.Watt;
                    break;
                case "thermodynamicTemperature":
                    Quantity = RobCfgParameterQuantity.ThermodynamicTemperature;
                    if (unit == "degree celcius") Unit = RobCfgParameterUnit.DegreeCelcius;
                    else if (unit == "degree farenheit") Unit = RobCfgParameterUnit.DegreeFarenheit;
                    else if (unit == "Kelvin") Unit = RobCfgParameterUnit.Kelvin;
                    break;
                case "time":
                    Quantity = RobCfgParameterQuantity.Time;
                    if (unit == "millisecond") Unit = RobCfgParameterUnit.Millisecond;
                    else if (unit == "minute") Unit = RobCfgParameterUnit.Minute;
                    else if (unit == "second") Unit = RobCfgParameterUnit.Second;
                    break;
                case "speed":
                case "velocity":
                    // Speed and velocity accept the same four units; only the element name decides
                    // which quantity is set.
                    Quantity = qdataElem.Name.LocalName == "speed" ? RobCfgParameterQuantity.Speed : RobCfgParameterQuantity.Velocity;
                    if (unit == "centimeter per minute") Unit = RobCfgParameterUnit.CentimeterPerMinute;
                    else if (unit == "inch per minute") Unit = RobCfgParameterUnit.InchPerMinute;
                    else if (unit == "meter per minute") Unit = RobCfgParameterUnit.MeterPerMinute;
                    else if (unit == "meter per second") Unit = RobCfgParameterUnit.MeterPerSecond;
                    break;
                case "torque":
                    Quantity = RobCfgParameterQuantity.Torque;
                    if (unit == "newton meter") Unit = RobCfgParameterUnit.NewtonMeter;
                    else if (unit == "pound-force foot") Unit = RobCfgParameterUnit.PoundForceFoot;
                    break;
                case "work":
                    Quantity = RobCfgParameterQuantity.Work;
                    // Work and energy both map "joule" to the same Joule unit.
                    if (unit == "joule") Unit = RobCfgParameterUnit.Joule;
                    break;
            }
        }

        public RobCfgParameterQuantity Quantity { get; private set; }
        public RobCfgParameterUnit Unit { get; private set; }
    }

    /// <summary>
    /// Records which template names exist for each domain/type pair, with an optional list of label
    /// parameters for each template.
    /// </summary>
    public class RobCfgTemplates{
        /// <summary>
        /// Convert (domain, type) to a key.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string ToKey(string domain, string type)
        {
            // Joins domain and type with a slash, so ("D", "T") gives the key "D/T". The
            // dictionary compares keys with case, so "d/T" is a different entry.
            return string.Format("{0}/{1}", domain, type);
        }
        
        /// <summary>
        /// CFG templates lookup. The key (first dimension) is a domain/type tuple.
        /// The value (second dimension) is a hash-table, where the key is the template name.
        /// The value is a List of label parameters, or null if no label parameters given.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> _templateInfos = new Dictionary<string, Dictionary<string, List<string>>>();

        public RobCfgTemplates(){}

        /// <summary>
        /// Adds or replaces one template under a domain/type pair, creating the inner table on
        /// first use.
        /// </summary>
        internal void AddTemplateInfo(string domain, string type, string template, List<string> labelParameters)
        {
            string key = ToKey(domain, type);
            if (!_templateInfos.ContainsKey(key))
            {
                _templateInfos[key] = new Dictionary<string, List<string>>();
            }
            // Adding the same template name again overwrites the earlier entry. A null or empty
            // label list is stored as null. A non-empty list is copied, so later changes to the
            // caller's list are not seen.
            _templateInfos[key][template] = labelParameters == null || labelParameters.Count == 0 ? null : new List<string>(labelParameters);
        }
        
        /// <summary>
        /// Returns null when nothing was added for the pair. Otherwise it returns the stored inner
        /// dictionary itself, so any change the caller makes to it changes this object's data.
        /// </summary>
        public Dictionary<string, List<string>> GetTemplateInfos(string domain, string type)
        {
            string key = ToKey(domain, type);
            Dictionary<string, List<string>> infos;
            _templateInfos.TryGetValue(key, out infos);
            return infos;
        }


        /// <summary>
        /// Used to populate template info for cfg types when substiing xml.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool IsTemplate(string domain, string type)
        {
            // True when type appears as a template name under any domain/type entry. The domain
            // argument takes no part in the check, and the comparison is case-sensitive.
            return _templateInfos.Values.Any(t => t.ContainsKey(type));
        }
    }
}
