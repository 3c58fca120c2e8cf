/*
 * Reads a robot program's symbol table from a web service over HTTP and turns it into typed lists
 * of types, record types, variables and routines with their arguments. GetAll sets the base
 * address and then runs the fetchers in a fixed order: record types are built from the record
 * components loaded just before them, and routines from the arguments loaded just before them.
 * Each fetcher posts a symbol search form and follows "next" links page by page. It hands every
 * XHTML page to Parse, which turns list items into SymbolData bags of strings. The fetchers
 * convert those strings into symbol objects and append them to the instance lists that the
 * properties expose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml.Linq;
using static System.String;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    /// <summary>
    /// The lists are created once per instance and are only ever appended to. Running GetAll twice
    /// on one instance therefore adds every symbol a second time.
    /// </summary>
    public class RobApi2Rapid {
        /// <summary>
        /// Functions, procedures and traps, each with its argument list attached by GetProc. The
        /// list is empty until GetAll has run.
        /// </summary>
        public List<InstructionSymbol> Proc {
            get { return _proc; }
        }

        /// <summary>
        /// Atomic and alias types filled by GetTypes.
        /// </summary>
        public List<TypeSymbol> Types {
            get { return _types; }
        }

        /// <summary>
        /// Constants, variables and persistents filled by GetVariables.
        /// </summary>
        public List<VariableSymbol> Variables {
            get { return _variables; }
        }

        /// <summary>
        /// Record types, each carrying its components sorted by component number.
        /// </summary>
        public List<RecordSymbol> Record {
            get { return _record; }
        }

        /// <summary>
        /// The address is joined to the rapid path by plain concatenation. A base without a
        /// trailing slash gives a root ending in "/rw/rapid/"; a base with one would hold a double
        /// slash.
        /// </summary>
        public async Task<RobApi2Data> GetAll(string address) {
            _rootAddress = address + _rapidAddress;
            await GetTypes();
            // GetRecord matches records against _recordComponent, so the components must be loaded
            // before it runs.
            await GetRecordComponents();
            await GetRecord();
            // GetProc attaches arguments from _procArgs, so this call has to come before GetProc.
            await GetProcArgs();
            await GetProc();
            await GetVariables();
            return new RobApi2Data(_proc, _record, _types, _variables);
        }

        /// <summary>
        /// Collects atomic and alias type symbols in two passes per kind: a plain recursive search,
        /// then one limited to the RAPID/T_ROB1 block. Both result sets are appended without
        /// removing duplicates, so a type returned by both passes gets two entries.
        /// </summary>
        private async Task GetTypes() {
            List<SymbolData> symbolsList = new List<SymbolData>();
            // Each fetcher builds its own handler and client with fixed basic credentials.
            // PreAuthenticate sends them with the first request instead of waiting for a
            // challenge, and UseDefaultCredentials false keeps the process's own login out. The
            // client is disposed when the fetcher's using block ends.
            var handler = new HttpClientHandler();
            handler.Credentials = new NetworkCredential("Default User", "PASSWORD");
            handler.PreAuthenticate = true;
            handler.UseDefaultCredentials = false;
            List<string> symtyps = new List<string>() { "atm", "ali" };
            using (HttpClient client = new HttpClient(handler)) {
                foreach (string symTyp in symtyps) {
                    // This relative path is appended to _rootAddress. After the first page it is
                    // replaced by the href of the page's next link, so that href must also be
                    // relative to the rapid root.
                    string url = "symbols?action=search-symbols";
                    var content = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("symtyp", symTyp),
                        new KeyValuePair<string, string>("recursive", "true"),
                    });
                    // url is cleared before each response is inspected and set again only when an
                    // anchor with rel="next" exists. For a search spanning three pages there are
                    // three POSTs; the third page has no next link, leaves url empty and ends the
                    // loop.
                    while (!IsNullOrWhiteSpace(url)) {
                        var urlFull = _rootAddress + url;
                        HttpResponseMessage response = await client.PostAsync(urlFull, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        XDocument xml = XDocument.Parse(responseString);
                        IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                        url = "";
                        if (aElements.Count() > 0) {
                            // Only the first anchor whose rel is exactly "next" counts. Anchors
                            // without a rel attribute are skipped by the null check.
                            var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                            if (next != null) {
                                url = next.Attribute("href").Value.Trim();
                                // Builds a fresh form body with the same fields for the following
                                // page instead of posting the body object that was already sent.
                                content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", symTyp),
                                  new KeyValuePair<string, string>("recursive", "true"),
                              });
                            }
                        }
                        // Every page is parsed, including the last one, after its next link has
                        // been read.
                        symbolsList.AddRange(Parse(xml));
                    }
                }
                // The second pass repeats the search with a blockurl field, which narrows it to
                // the RAPID/T_ROB1 block.
                foreach (string symTyp in symtyps) {
                    string url = "symbols?action=search-symbols";
                    var content = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("symtyp", symTyp),
                        new KeyValuePair<string, string>("recursive", "true"),
                       new KeyValuePair<string, string>("blockurl", "RAPID/T_ROB1")
                    });
                    while (!IsNullOrWhiteSpace(url)) {
                        var urlFull = _rootAddress + url;
                        HttpResponseMessage response = await client.PostAsync(urlFull, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        XDocument xml = XDocument.Parse(responseString);
                        IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                        url = "";
                        if (aElements.Count() > 0) {
                            var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                            if (next != null) {
                                url = next.Attribute("href").Value.Trim();
                                content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", symTyp),
                                  new KeyValuePair<string, string>("recursive", "true"),
                                 new KeyValuePair<string, string>("blockurl", "RAPID/T_ROB1")
                              });
                            }
                        }
                        symbolsList.AddRange(Parse(xml));
                    }
                }
            }
            // Turns each raw symbol into a TypeSymbol. TypeName is taken from the type URL only
            // when one was returned; otherwise it stays unset.
            foreach (var symbol in symbolsList) {
                TypeSymbol ty = new TypeSymbol();
                ty.Name = symbol.Name;
                ty.SymbolUrl = symbol.SymbUrl;
                if (!IsNullOrWhiteSpace(symbol.TypUrl)) {
                    ty.TypeName = CleanTypeName(symbol);
                }
                // "atm" is compared ignoring case while "ali" is compared exactly. Any other value
                // leaves SymbolType at its default.
                if (symbol.SymTyp.Equals("atm", StringComparison.OrdinalIgnoreCase)) {
                    ty.SymbolType = SymbolType.Atomic;
                } else if (symbol.SymTyp.Equals("ali")) {
                    ty.SymbolType = SymbolType.Alias;
                }
                _types.Add(ty);
            }
        }

        /// <summary>
        /// Collects constants, variables and persistents, using the same two-pass, paged search as
        /// GetTypes, and appends them to _variables.
        /// </summary>
        private async Task GetVariables() {
            List<SymbolData> symbolsList = new List<SymbolData>();
            var handler = new HttpClientHandler();
            handler.Credentials = new NetworkCredential("Default User", "PASSWORD");
            handler.PreAuthenticate = true;
            handler.UseDefaultCredentials = false;
            List<string> symtyps = new List<string>() { "con", "var", "per" };
            using (HttpClient client = new HttpClient(handler)) {
                foreach (string symTyp in symtyps) {
                    string url = "symbols?action=search-symbols";
                    var content = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("symtyp", symTyp),
                        new KeyValuePair<string, string>("recursive", "true")
                    });
                    while (!IsNullOrWhiteSpace(url)) {
                        var urlFull = _rootAddress + url;
                        HttpResponseMessage response = await client.PostAsync(urlFull, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        XDocument xml = XDocument.Parse(responseString);
                        IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                        url = "";
                        if (aElements.Count() > 0) {
                            var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                            if (next != null) {
                                url = next.Attribute("href").Value.Trim();
                                content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", symTyp),
                                  new KeyValuePair<string, string>("recursive", "true"),
                              });
                            }
                        }
                        symbolsList.AddRange(Parse(xml));
                    }
                }
                foreach (string symTyp in symtyps) {
                    string url = "symbols?action=search-symbols";
                    var content = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("symtyp", symTyp),
                        new KeyValuePair<string, string>("recursive", "true"),
                       new KeyValuePair<string, string>("blockurl", "RAPID/T_ROB1")
                    });
                    while (!IsNullOrWhiteSpace(url)) {
                        var urlFull = _rootAddress + url;
                        HttpResponseMessage response = await client.PostAsync(urlFull, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        XDocument xml = XDocument.Parse(responseString);
                        IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                        url = "";
                        if (aElements.Count() > 0) {
                            var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                            if (next != null) {
                                url = next.Attribute("href").Value.Trim();
                                content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", symTyp),
                                  new KeyValuePair<string, string>("recursive", "true"),
                                 new KeyValuePair<string, string>("blockurl", "RAPID/T_ROB1")
                              });
                            }
                        }
                        symbolsList.AddRange(Parse(xml));
                    }
                }
            }
            foreach (var symbol in symbolsList) {
                VariableSymbol ty = new VariableSymbol();
                ty.Name = symbol.Name;
                ty.SymbolUrl = symbol.SymbUrl;
                if (!IsNullOrWhiteSpace(symbol.TypUrl)) {
                    ty.TypeName = CleanTypeName(symbol);
                }
                // Every returned symbol must carry ndim and local spans. int.Parse and bool.Parse
                // throw on a missing or malformed value, and bool.Parse accepts "true" or "false"
                // in any letter case.
                ty.Ndim = int.Parse(symbol.Ndim);
                ty.Local = bool.Parse(symbol.Local);
                // The kind is matched exactly. Any value other than these three leaves SymbolType
                // at its default.
                if (symbol.SymTyp.Equals("con")) {
                    ty.SymbolType = SymbolType.Constant;
                } else if (symbol.SymTyp.Equals("var")) {
                    ty.SymbolType = SymbolType.Variable;
                } else if (symbol.SymTyp.Equals("per")) {
                    ty.SymbolType = SymbolType.Persistent;
                }
                _variables.Add(ty);
            }
        }

        /// <summary>
        /// Collects routine parameters into _procArgs: a paged recursive search, then a paged
        /// search limited to RAPID/T_ROB1, then single searches inside three specific routine
        /// blocks. Nothing here attaches them to routines; GetProc does that later by URL prefix.
        /// </summary>
        private async Task GetProcArgs() {
            List<SymbolData> symbolsList = new List<SymbolData>();
            var handler = new HttpClientHandler();
            handler.Credentials = new NetworkCredential("Default User", "PASSWORD");
            handler.PreAuthenticate = true;
            handler.UseDefaultCredentials = false;
            using (HttpClient client = new HttpClient(handler)) {
                string url = "symbols?action=search-symbols";
                var content = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("symtyp", "par"),
                    new KeyValuePair<string, string>("recursive", "true")
                });
                while (!IsNullOrWhiteSpace(url)) {
                    var urlFull = _rootAddress + url;
                    HttpResponseMessage response = await client.PostAsync(urlFull, content);
                    string responseString = await response.Content.ReadAsStringAsync();
                    XDocument xml = XDocument.Parse(responseString);
                    IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                    url = "";
                    if (aElements.Count() > 0) {
                        var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                        if (next != null) {
                            url = next.Attribute("href").Value.Trim();
                            content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", "par"),
                                  new KeyValuePair<string, string>("recursive", "true"),

                              });
                        }
                    }
                    symbolsList.AddRange(Parse(xml));
                }
                // Reuses the same client for the block-limited pass and starts again from the
                // search path.
                url = "symbols?action=search-symbols";
                content = new FormUrlEncodedContent(new[] {
                  new KeyValuePair<string, string>("symtyp", "par"),
                    new KeyValuePair<string, string>("recursive", "true"),
                    new KeyValuePair<string, string>("blockurl", "RAPID/T_ROB1")
                });
                while (!IsNullOrWhiteSpace(url)) {
                    var urlFull = _rootAddress + url;
                    HttpResponseMessage response = await client.PostAsync(urlFull, content);
                    string responseString = await response.Content.ReadAsStringAsync();
                    XDocument xml = XDocument.Parse(responseString);
                    IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                    url = "";
                    if (aElements.Count() > 0) {
                        var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                        if (next != null) {
                            url = next.Attribute("href").Value.Trim();
                            content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", "par"),
                                    new KeyValuePair<string, string>("recursive", "true"),
                                  new KeyValuePair<string, string>("blockurl", "RAPID/T_ROB1")
                              });
                        }
                    }
                    symbolsList.AddRange(Parse(xml));
                }
                // Each of these blocks gets one unpaged search through GetHiddenArgsFor, and its
                // results are appended after the paged ones.
                var hiddenArg = await GetHiddenArgsFor(client, "RAPID/T_ROB1/PAINTL");
                symbolsList.AddRange(hiddenArg);
                hiddenArg = await GetHiddenArgsFor(client, "RAPID/T_ROB1/SetBrush");
                symbolsList.AddRange(hiddenArg);
                hiddenArg = await GetHiddenArgsFor(client, "RAPID/paintCommand");
                symbolsList.AddRange(hiddenArg);
            }
            foreach (var symbol in symbolsList) {
                InstructionArgumentSymbol ia = new InstructionArgumentSymbol();
                ia.Name = symbol.Name;
                // Required arrives as text and Optional is its negation, so "false" gives Optional
                // true. Both Required and Parnum must be present, or the parse throws.
                ia.Optional = !bool.Parse(symbol.Required);
                ia.SymbolUrl = symbol.SymbUrl;
                ia.ArgumentNumber = int.Parse(symbol.Parnum);
                // CleanTypeName is called without checking TypUrl here, unlike in the type and
                // variable fetchers.
                ia.TypeName = CleanTypeName(symbol);
                // The dimension count is optional for arguments; Dim keeps its default when ndim
                // is absent.
                if (!IsNullOrWhiteSpace(symbol.Ndim)) {
                    ia.Dim = int.Parse(symbol.Ndim);
                }
                if (symbol.SymTyp.Equals("par")) {
                    ia.SymbolType = SymbolType.Parameter;
                }
                // Arguments are held privately and reach callers only through the routines GetProc
                // builds.
                _procArgs.Add(ia);
            }
        }

        /// <summary>
        /// Sends one POST limited to blockurl and does not follow next links, so only the first
        /// page of results is used. It rewrites each SymbUrl as blockurl + "/" + Name; for blockurl
        /// "RAPID/T_ROB1/SetBrush" and an argument named X the URL becomes
        /// "RAPID/T_ROB1/SetBrush/X", the form GetProc's prefix match looks for.
        /// </summary>
        private async Task<List<SymbolData>> GetHiddenArgsFor(HttpClient client, string blockurl) {
            var result = new List<SymbolData>();
            string url;
            FormUrlEncodedContent content;
            url = "symbols?action=search-symbols";
            content = new FormUrlEncodedContent(new[] {
                  new KeyValuePair<string, string>("symtyp", "par"),
                    new KeyValuePair<string, string>("recursive", "true"),
                    new KeyValuePair<string, string>("blockurl", blockurl)
                });
            var urlFull = _rootAddress + url;
            HttpResponseMessage response = await client.PostAsync(urlFull, content);
            string responseString = await response.Content.ReadAsStringAsync();
            XDocument xml = XDocument.Parse(responseString);
            result.AddRange(Parse(xml));
            foreach (var item in result) {
                item.SymbUrl = blockurl + "/" + item.Name;
            }
            return result;
        }

        /// <summary>
        /// Collects functions, procedures and traps with the same two-pass, paged search. It then
        /// adds four routines fetched one at a time from their property resources. Each raw symbol
        /// becomes an InstructionSymbol carrying its matching arguments from _procArgs.
        /// </summary>
        private async Task GetProc() {
            List<SymbolData> symbolsList = new List<SymbolData>();
            var handler = new HttpClientHandler();
            handler.Credentials = new NetworkCredential("Default User", "PASSWORD");
            handler.PreAuthenticate = true;
            handler.UseDefaultCredentials = false;
            List<string> symtyps = new List<string>() { "fun", "prc", "trp" };
            using (HttpClient client = new HttpClient(handler)) {
                foreach (string symTyp in symtyps) {
                    string url = "symbols?action=search-symbols";
                    var content = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("symtyp", symTyp),
                        new KeyValuePair<string, string>("recursive", "true")
                    });
                    while (!IsNullOrWhiteSpace(url)) {
                        var urlFull = _rootAddress + url;
                        HttpResponseMessage response = await client.PostAsync(urlFull, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        XDocument xml = XDocument.Parse(responseString);
                        IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                        url = "";
                        if (aElements.Count() > 0) {
                            var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                            if (next != null) {
                                url = next.Attribute("href").Value.Trim();
                                content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", symTyp),
                                  new KeyValuePair<string, string>("recursive", "true"),
                              });
                            }
                        }
                        symbolsList.AddRange(Parse(xml));
                    }
                }
                foreach (string symTyp in symtyps) {
                    string url = "symbols?action=search-symbols";
                    var content = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("symtyp", symTyp),
                        new KeyValuePair<string, string>("recursive", "true"),
                       new KeyValuePair<string, string>("blockurl", "RAPID/T_ROB1")
                    });
                    while (!IsNullOrWhiteSpace(url)) {
                        var urlFull = _rootAddress + url;
                        HttpResponseMessage response = await client.PostAsync(urlFull, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        XDocument xml = XDocument.Parse(responseString);
                        IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                        url = "";
                        if (aElements.Count() > 0) {
                            var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                            if (next != null) {
                                url = next.Attribute("href").Value.Trim();
                                content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", symTyp),
                                  new KeyValuePair<string, string>("recursive", "true"),
                                 new KeyValuePair<string, string>("blockurl", "RAPID/T_ROB1")
                              });
                            }
                        }
                        symbolsList.AddRange(Parse(xml));
                    }
                }

                // GetHiddenProcFor returns null when the response holds no list item, and such a
                // routine is simply left out.
                var hiddenProc = await GetHiddenProcFor(client, "symbol/properties/RAPID/T_ROB1/paintl");
                if (hiddenProc != null) {
                    symbolsList.Add(hiddenProc);
                }
                hiddenProc = await GetHiddenProcFor(client, "symbol/properties/RAPID/T_ROB1/setbrush");
                if (hiddenProc != null) {
                    symbolsList.Add(hiddenProc);
                }
                hiddenProc = await GetHiddenProcFor(client, "symbol/properties/RAPID/paintCommand");
                if (hiddenProc != null) {
                    symbolsList.Add(hiddenProc);
                }
                hiddenProc = await GetHiddenProcFor(client, "symbol/properties/RAPID/IpsGetParam");
                if (hiddenProc != null) {
                    symbolsList.Add(hiddenProc);
                }
            }
            foreach (var sym in symbolsList) {
                InstructionSymbol ins = new InstructionSymbol();
                ins.Name = sym.Name;
                ins.SymbolUrl = sym.SymbUrl;
                // Local must be present on every routine, or bool.Parse throws.
                ins.IsLocal = bool.Parse(sym.Local);
                // ArgumentsNumber keeps its default when the service sends no parameter count.
                if (!IsNullOrWhiteSpace(sym.Npar)) {
                    ins.ArgumentsNumber = int.Parse(sym.Npar);
                }
                // Only functions get a ReturnType, copied as the raw dattyp text.
                if (sym.SymTyp.Equals("fun", StringComparison.OrdinalIgnoreCase)) {
                    ins.SymbolType = SymbolType.Function;
                    ins.ReturnType = sym.DatTyp;
                } else if (sym.SymTyp.Equals("prc")) {
                    ins.SymbolType = SymbolType.Procedure;
                } else if (sym.SymTyp.Equals("trp")) {
                    ins.SymbolType = SymbolType.Trap;
                }
                // A routine at ".../Foo" takes the arguments whose URL starts with ".../Foo/". The
                // trailing slash keeps ".../FooBar/A" out. Letter case is ignored, so PAINTL and
                // paintl still match. The result is sorted by ArgumentNumber, and a routine with
                // no matches gets an empty list.
                var args = _procArgs.Where(x => x.SymbolUrl.StartsWith(sym.SymbUrl + "/", StringComparison.OrdinalIgnoreCase)).OrderBy(x => x.ArgumentNumber).ToList();
                ins.Arguments = args;
                _proc.Add(ins);
            }
        }

        /// <summary>
        /// Fetches one routine's property resource with GET and uses only the first parsed item.
        /// Name is overwritten with the last segment of its URL: for "RAPID/T_ROB1/paintl",
        /// LastIndexOf("/") is 12 and Substring(13) gives "paintl". A URL without a slash gives
        /// index -1, so the whole string is used.
        /// </summary>
        private async Task<SymbolData> GetHiddenProcFor(HttpClient client, string url) {
            var urlFull = _rootAddress + url;
            HttpResponseMessage response = await client.GetAsync(urlFull);
            string responseString = await response.Content.ReadAsStringAsync();
            XDocument xml = XDocument.Parse(responseString);
            var symData = Parse(xml).FirstOrDefault();
            if (symData != null) {
                symData.Name = symData.SymbUrl.Substring(symData.SymbUrl.LastIndexOf("/") + 1);
            }
            return symData;
        }

        /// <summary>
        /// Collects record components with one paged recursive search, without a block-limited
        /// pass, into _recordComponent for GetRecord.
        /// </summary>
        private async Task GetRecordComponents() {
            List<SymbolData> symbolsList = new List<SymbolData>();
            var handler = new HttpClientHandler();
            handler.Credentials = new NetworkCredential("Default User", "PASSWORD");
            handler.PreAuthenticate = true;
            handler.UseDefaultCredentials = false;
            using (HttpClient client = new HttpClient(handler)) {
                string url = "symbols?action=search-symbols";
                var content = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("symtyp", "rcp"),
                    new KeyValuePair<string, string>("recursive", "true")
                });
                while (!IsNullOrWhiteSpace(url)) {
                    var urlFull = _rootAddress + url;
                    HttpResponseMessage response = await client.PostAsync(urlFull, content);
                    string responseString = await response.Content.ReadAsStringAsync();
                    XDocument xml = XDocument.Parse(responseString);
                    IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                    url = "";
                    if (aElements.Count() > 0) {
                        var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                        if (next != null) {
                            url = next.Attribute("href").Value.Trim();
                            content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", "rcp"),
                                  new KeyValuePair<string, string>("recursive", "true"),

                              });
                        }
                    }
                    symbolsList.AddRange(Parse(xml));
                }
            }
            foreach (var symbol in symbolsList) {
                RecordComponentSymbol re = new RecordComponentSymbol();
                re.Name = symbol.Name;
                re.SymbolUrl = symbol.SymbUrl;
                re.TypeName = CleanTypeName(symbol);
                // The component number is required on every component; int.Parse throws without
                // it. It later fixes the component order within a record.
                re.comnum = int.Parse(symbol.ComNum);
                if (symbol.SymTyp.Equals("rcp")) {
                    re.SymbolType = SymbolType.RecordComponent;
                }
                _recordComponent.Add(re);
            }
        }

        /// <summary>
        /// Collects record types with one paged recursive search. Each record gets the components
        /// from _recordComponent that sit under its URL.
        /// </summary>
        private async Task GetRecord() {
            List<SymbolData> symbolsList = new List<SymbolData>();
            var handler = new HttpClientHandler();
            handler.Credentials = new NetworkCredential("Default User", "PASSWORD");
            handler.PreAuthenticate = true;
            handler.UseDefaultCredentials = false;
            using (HttpClient client = new HttpClient(handler)) {
                string url = "symbols?action=search-symbols";
                    var content = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("symtyp", "rec"),
                        new KeyValuePair<string, string>("recursive", "true")
                    });
                    while (!IsNullOrWhiteSpace(url)) {
                        var urlFull = _rootAddress + url;
                        HttpResponseMessage response = await client.PostAsync(urlFull, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        XDocument xml = XDocument.Parse(responseString);
                        IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                        url = "";
                        if (aElements.Count() > 0) {
                            var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                            if (next != null) {
                                url = next.Attribute("href").Value.Trim();
                                content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", "rec"),
                                  new KeyValuePair<string, string>("recursive", "true"),
                              });
                            }
                        }
                        symbolsList.AddRange(Parse(xml));
                    }
                }
            foreach (var symbol in symbolsList) {
                RecordSymbol rec = new RecordSymbol();
                rec.Name = symbol.Name;
                rec.SymbolUrl = symbol.SymbUrl;
                if (symbol.SymTyp.Equals("rec")) {
                    rec.SymbolType = SymbolType.Record;
                }
                // The prefix includes a slash, so a record at "RAPID/M/pos2" takes
                // "RAPID/M/pos2/x" but not "RAPID/M/pos2d/x". This comparison is case-sensitive,
                // unlike the one for routine arguments. Matches are ordered by comnum.
                var comp =_recordComponent.Where(x => x.SymbolUrl.StartsWith(rec.SymbolUrl + "/")).OrderBy(x => x.comnum).ToList();
                rec.Components = comp;
                _record.Add(rec);
            }


        }

        private async Task LoadSymbols() {
            var handler = new HttpClientHandler();
            handler.Credentials = new NetworkCredential("Default User", "PASSWORD");
            handler.PreAuthenticate = true;
            handler.UseDefaultCredentials = false;
            List<string> symtyps = new List<string>() { "atm", "rec", "ali", "rcp", "con", "var", "per", "par", "lab", "for", "fun", "prc", "trp", "mod", "tsk" };
            List<SymbolData> symbolsList = new List<SymbolData>();
            using (HttpClient client = new HttpClient(handler)) {
                foreach (string symTyp in symtyps) {
                    string url = "symbols?action=search-symbols";
                    var content = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("symtyp", symTyp),
                        new KeyValuePair<string, string>("recursive", "true")
                    });
                    while (!IsNullOrWhiteSpace(url)) {
                        var urlFull = _rootAddress + url;
                        HttpResponseMessage response = await client.PostAsync(urlFull, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        XDocument xml = XDocument.Parse(responseString);
                        IEnumerable<XElement> aElements = xml.Descendants(ns + "a");
                        url = "";
                        if (aElements.Count() > 0) {
                            var next = aElements.Where(a => a.Attribute("rel") != null && a.Attribute("rel").Value == "next").FirstOrDefault();
                            if (next != null) {
                                url = next.Attribute("href").Value.Trim();
                                content = new FormUrlEncodedContent(new[] {
                                  new KeyValuePair<string, string>("symtyp", symTyp),
                                  new KeyValuePair<string, string>("recursive", "true"),
                              });
                            }
                        }
                        symbolsList.AddRange(Parse(xml));
                    }
                }
            }
        }

        /// <summary>
        /// Drops everything up to and including the first slash of the type URL: "RAPID/num"
        /// becomes "num", while "RAPID/T_ROB1/mytype" becomes "T_ROB1/mytype". A URL without a
        /// slash, or with one only at index 0, is returned unchanged.
        /// </summary>
        private string CleanTypeName(SymbolData sym) {
            var ix = sym.TypUrl.IndexOf("/");
            if (ix > 0) {
                return sym.TypUrl.Substring(ix + 1);
            }
            return sym.TypUrl;
        }

        //reading SymbolData
        private List<SymbolData> Parse(XDocument doc) {
            // Each li element anywhere in the page becomes one SymbolData. Each span inside it
            // fills the field named by its class attribute. Fields whose span is absent stay null,
            // and a repeated class overwrites the earlier value.
            var xEls = doc.Descendants(ns + "li");
            var result = new List<SymbolData>();
            foreach (var xEl in xEls) {
                var sym = new SymbolData();
                foreach (var el in xEl.Descendants(ns + "span")) {
                    // Every span must have a class attribute; a span without one makes this line
                    // throw.
                    string htmlClass = el.Attribute("class").Value;
                    switch (htmlClass) {
                        case "symburl":
                            sym.SymbUrl = el.Value;
                            break;
                        case "name":
                            sym.Name = el.Value;
                            break;
                        case "symtyp":
                            sym.SymTyp = el.Value;
                            break;
                        case "named":
                            sym.Named = el.Value;
                            break;
                        case "comnum":
                            sym.ComNum = el.Value;
                            break;
                        case "dattyp":
                            sym.DatTyp = el.Value;
                            break;
                        case "typurl":
                            sym.TypUrl = el.Value;
                            break;
                        case "local":
                            sym.Local = el.Value;
                            break;
                        case "ncom":
                            sym.Ncom = el.Value;
                            break;
                        case "valtyp":
                            sym.ValTyp = el.Value;
                            break;
                        case "size":
                            sym.Size = el.Value;
                            break;
                        case "linked":
                            sym.Linked = el.Value;
                            break;
                        case "ndim":
                            sym.Ndim = el.Value;
                            break;
                        case "dim":
                            sym.Dim = el.Value;
                            break;
                        case "rdonly":
                            sym.Rdonly = el.Value;
                            break;
                        case "taskvar":
                            sym.Taskvar = el.Value;
                            break;
                        case "taskpers":
                            sym.Taskpers = el.Value;
                            break;
                        case "altnum":
                            sym.Altnum = el.Value;
                            break;
                        case "mode":
                            sym.Mode = el.Value;
                            break;
                        case "parnum":
                            sym.Parnum = el.Value;
                            break;
                        case "required":
                            sym.Required = el.Value;
                            break;
                        case "npar":
                            sym.Npar = el.Value;
                            break;
                        // Unknown classes are dropped. When a debugger is attached, execution
                        // pauses here first.
                        default:
                            if (Debugger.IsAttached) {
                                Debugger.Break();
                            }
                            break;
                    }
                }
                // A list item is added even if none of its spans matched, in which case all of its
                // fields are null.
                result.Add(sym);
            }
            return result;
        }

        /// <summary>
        /// The service answers in XHTML, so the li, span and a lookups must use this namespace;
        /// unqualified names would match nothing.
        /// </summary>
        private XNamespace ns = XNamespace.Get("http://www.w3.org/1999/xhtml");
        /// <summary>
        /// Filled by GetProcArgs and read only by GetProc when it builds argument lists.
        /// </summary>
        private List<InstructionArgumentSymbol> _procArgs = new List<InstructionArgumentSymbol>();
        private List<InstructionSymbol> _proc = new List<InstructionSymbol>();
        /// <summary>
        /// Filled by GetRecordComponents and read only by GetRecord.
        /// </summary>
        private List<RecordComponentSymbol> _recordComponent = new List<RecordComponentSymbol>();
        private List<RecordSymbol> _record = new List<RecordSymbol>();
        private List<TypeSymbol> _types = new List<TypeSymbol>();
        private List<VariableSymbol> _variables = new List<VariableSymbol>();
        /// <summary>
        /// GetAll replaces this default before any request is sent.
        /// </summary>
        private string _rootAddress = "http://127.0.0.1:8080";
        /// <summary>
        /// Appended to the caller's address. The fetchers then add relative paths such as the
        /// symbol search query to the result.
        /// </summary>
        private string _rapidAddress = "/rw/rapid/";
    }
}
