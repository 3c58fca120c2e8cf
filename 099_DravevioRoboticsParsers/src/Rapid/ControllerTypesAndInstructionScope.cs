/*
 * Fills a scope named Controller with RAPID data types and routines read from one XML description.
 * DefaultTypes turns Data elements into record or alias symbols, and DefaultProcs turns
 * Instruction elements into routine symbols with parameters. Both resolve type names through this
 * scope and its parents, so DefaultTypes must run before DefaultProcs for routine signatures to
 * see the types it defined. Each call needs its own stream over the same document.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Dravevio.Robotics.Parsers.Rapid
{
    class ControllerTypesAndInstructionScope : BaseScope
    {
        public ControllerTypesAndInstructionScope(IScope parent) : base(parent)
        {
        }

        internal void LoadDefault()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // The resource is fetched twice because each pass consumes its stream; both timings
            // are cumulative from one stopwatch.
            DefaultTypes(GetIRC5PTypesFile());
            Console.WriteLine("DefaultTypes :{0}", sw.ElapsedMilliseconds);
            DefaultProcs(GetIRC5PTypesFile());
            Console.WriteLine("DefaultProcs :{0}", sw.ElapsedMilliseconds);
        }

        public override string GetScopeName()
        {
            return "Controller";
        }

        private Stream GetIRC5PTypesFile()
        {
            var assemby = this.GetType().Assembly;
            var name = "Dravevio.Robotics.Parsers.Resources.Rapid IRC5.xml";
            return assemby.GetManifestResourceStream(name);
        }

        internal void DefaultTypes(Stream fileStream)
        {

            var xdoc = XDocument.Load(XmlReader.Create(fileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }));
            var recordElements = xdoc.Descendants("Data");

            foreach (var item in recordElements)
            {
                if (item.Attribute("name") != null)
                {
                    var datatypename = item.Attribute("name").Value;

                    // These six built-in names are never redefined here; lookups of them fall
                    // through to the parent scopes.
                    if (datatypename == "dnum") { continue; }
                    if (datatypename == "num") { continue; }
                    if (datatypename == "string") { continue; }
                    if (datatypename == "bool") { continue; }
                    if (datatypename == "pos") { continue; }
                    if (datatypename == "orient") { continue; }


                    // Any child element marks a record. Its fields come from RecordItem
                    // descendants in document order, each needing name and type attributes, and a
                    // field type that does not resolve stays null.
                    if (item.Elements().Count() > 0)
                    {
                        var subFields = new List<Symbol>();
                        foreach (XElement subitem in item.Descendants("RecordItem"))
                        {
                            var rapidtype = this.Resolve(subitem.Attribute("type").Value) as IRapidType;
                            subFields.Add(new VariableSymbol(subitem.Attribute("name").Value, rapidtype));
                        }
                        this.Define(new RecordSymbol(datatypename, this, subFields, 0));
                    }
                    else
                    {
                        // A Data element without children becomes an alias: type="num" gives num's
                        // TypeIndex, while a missing or unresolvable type falls back to tUSER.
                        IRapidType rapidtype = null;
                        if (item.Attribute("type") != null)
                        {
                            rapidtype = this.Resolve(item.Attribute("type").Value) as IRapidType;
                        }

                        if (rapidtype != null)
                        {
                            this.Define(new AliasSymbol(datatypename, rapidtype.TypeIndex, null));
                        }
                        else
                        {
                            this.Define(new AliasSymbol(datatypename, SymbolTable.tUSER, null));
                        }
                    }
                }
            }
        }

        internal void DefaultProcs(Stream fileStream)
        {
            var xdoc = XDocument.Load(XmlReader.Create(fileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }));
            var recordElements = xdoc.Descendants("Instruction");

            foreach (var item in recordElements)
            {
                if (item.Attribute("name") != null)
                {
                    var name = item.Attribute("name").Value;

                    IRapidType type = null;

                    // Without a return attribute, or when it does not resolve, the routine's type
                    // is null.
                    if (item.Attribute("return") != null)
                    {
                        type = this.Resolve(item.Attribute("return").Value) as IRapidType;
                    }

                    var rsymbol = new RoutineSymbol(name, type, this);

                    foreach (XElement subitem in item.Descendants("Argument"))
                    {
                        var subname = subitem.Attribute("name").Value;
                        var subTypeName = subitem.Attribute("type").Value;
                        // The number attribute becomes the parameter position; text that is not an
                        // integer makes int.Parse throw and ends the whole load.
                        var pos = int.Parse(subitem.Attribute("number").Value);

                        IRapidType subType = null;
                        // Any type name starting with ANYTYPE maps to the shared any-type rather
                        // than being looked up.
                        if (subTypeName.StartsWith("ANYTYPE"))
                        {
                            subType = SymbolTable._anyType;
                        }
                        else
                        {
                            subType = this.Resolve(subTypeName) as IRapidType;
                        }

                        // An argument whose type does not resolve is left out, so the routine ends
                        // up with fewer parameters than the XML lists.
                        if (subType != null)
                        {
                            // The presence of the optional attribute is enough, whatever its
                            // value; required arguments become In-mode parameters.
                            if (subitem.Attribute("optional") != null)
                            {
                                rsymbol.Define(new OptionalVariableSymbol(subname, subType, pos));
                            }
                            else
                            {
                                rsymbol.Define(new VariableSymbol(subname, subType, pos, DataDeclarationType.Parameter, AccessMode.In));
                            }
                        }
                    }

                    // Defined only after all its arguments are added.
                    this.Define(rsymbol);
                }
            }
        }
    }
}
