/*
 * Defines RAPID variables from an XML symbol list in a scope named Controller. Each Variable
 * element with name and type attributes becomes a VariableSymbol whose type is resolved by name
 * through this scope and its parents. LoadDefault reads an embedded resource, while
 * AntlrRapidParser.LoadSymbols passes a file stream.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Dravevio.Robotics.Parsers.Rapid
{
    class ControllerSymbolScope : BaseScope
    {
        public ControllerSymbolScope(IScope parent) : base(parent)
        {
        }

        internal void LoadDefault()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            DefaultSymbols(GetIRC5PSymbFile());
            Console.WriteLine("DefaultSymbols :{0}", sw.ElapsedMilliseconds);
        }

        public override string GetScopeName()
        {
            return "Controller";
        }

        private Stream GetIRC5PSymbFile()
        {
            var assemby = this.GetType().Assembly;
            var name = "Dravevio.Robotics.Parsers.Resources.sym.xml";
            return assemby.GetManifestResourceStream(name);
        }

        internal void DefaultSymbols(Stream fileStream)
        {
            // DTDs are parsed, but with XmlResolver set to null no external resource is fetched
            // while loading.
            var xdoc = System.Xml.Linq.XDocument.Load(XmlReader.Create(fileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }));
            var vars = xdoc.Descendants("Variable");

            foreach (var item in vars)
            {
                // A variable that lacks a name or type, or whose type name resolves to nothing, is
                // skipped without a message.
                if (item.Attribute("name") != null)
                {
                    var name = item.Attribute("name").Value;

                    if (item.Attribute("type") != null)
                    {
                        var typename = item.Attribute("type").Value;

                        var type = this.Resolve(typename);
                        if (type != null)
                        {
                            // An exception from Define is written to the console, and loading
                            // moves on to the next variable.
                            try
                            {
                                this.Define(new VariableSymbol(name, type.RapidType));
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Message);
                            }
                        }
                    }
                }
            }
        }
    }
}
