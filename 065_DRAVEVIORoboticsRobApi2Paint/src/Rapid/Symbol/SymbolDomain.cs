/*
 * Searches the controller for RAPID symbols and keeps every result in one sorted in-memory list
 * that later lookups reuse. A search posts fixed fields to the action URL of the search-symbols
 * form, follows next-page links recursively, wraps each resource as a RobSymbol and appends each
 * batch under a lock before sorting by self link. GetSymbolAsync answers from that list and only
 * searches a block when no match is cached. CreateType then turns a found symbol into a Variable
 * or Persistent wrapper where one exists.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Rapid.Symbol
{
    public class SymbolDomain : ResourceBase<EventArgs>
    {
        /// <summary>
        /// Base URL taken from the latest response parsed by GetSymbolList; each page overwrites
        /// it.
        /// </summary>
        private string _baseUrl;
        private RwsTransport _transport;

        public string BaseUrl
        {
            get
            {
                return _baseUrl;
            }
            set
            {
                _baseUrl = value;
            }
        }

        private string _url = "rw/rapid/symbols";
        /// <summary>
        /// Shared cache guarded by locking the list itself; entries are only added, so searching
        /// the same block again appends its symbols a second time.
        /// </summary>
        private List<RobSymbol> _rapidSymbols = new List<RobSymbol>();

        internal SymbolDomain(RwsTransport transport) : base(transport)
        {
            _transport = transport;
        }

        private async Task<IEnumerable<RobSymbol>> GetSymbolsAsync(string url, List<KeyValuePair<string, string>> content)
        {
            // Searches only when the cache is completely empty; any cached symbol, even from
            // another block, skips the request.
            if (_rapidSymbols.Count() == 0)
            {
                await GetSymbolList(url, content);
            }
            return _rapidSymbols;
        }

        public async Task<Form> GetSearchSymbolsFormAsync()
        {
            return await GetFormByName("search-symbols");
        }

        private async Task GetSymbolList(string url, List<KeyValuePair<string, string>> content)
        {
            List<RobSymbol> symbols = new List<RobSymbol>();
            using (TransportResult res = await Transport.PostAsync(url, content))
            {
                // The parsed state is waited on synchronously through Result; BaseUrl is then
                // taken from each page.
                Task<AppState> aRes = res.ResultToAppState();
                BaseUrl = aRes.Result.BaseUrl;
                ResourceState resourceState = aRes.Result.State as ResourceState;
                if (resourceState != null)
                {
                    foreach (Resource resource in resourceState.Resources)
                    {
                        symbols.Add(new RobSymbol(_transport, resource, BaseUrl));
                    }
                    // Fetch symbols available at next
                    if (resourceState.HasNext())
                    {
                        // The next page is fetched and stored before this page's batch is added,
                        // so later pages enter the list first; the sort afterwards restores HREF
                        // order.
                        await GetSymbolList(resourceState.Next, content);
                    }
                }
            }

            // Adding and sorting happen together under the list lock, the same lock GetSymbolAsync
            // takes while reading; Sort uses RobSymbol's HREF comparison.
            lock (_rapidSymbols)
            {
                _rapidSymbols.AddRange(symbols);
                _rapidSymbols.Sort();
            }
        }

        /// <summary>
        /// Get all symbols for a task
        /// </summary>
        /// <returns></returns>
        public async Task GetSymbolsAsync(string blockurl = "RAPID/T_ROB1")
        {
            // The block URL defaults to task T_ROB1 under RAPID. symtyp is sent three times, once
            // each for "con", "var" and "per", the codes GetRobSymbolType recognises.
            List<KeyValuePair<string, string>> content = new List<KeyValuePair<string, string>>();
            Form form = await GetSearchSymbolsFormAsync();

            content.Add(new KeyValuePair<string, string>("view", "block"));
            content.Add(new KeyValuePair<string, string>("posl", "0"));
            content.Add(new KeyValuePair<string, string>("posc", "0"));
            content.Add(new KeyValuePair<string, string>("blockurl", blockurl));
            content.Add(new KeyValuePair<string, string>("stack", "0"));
            content.Add(new KeyValuePair<string, string>("recursive", "true"));
            content.Add(new KeyValuePair<string, string>("onlyused", "false"));
            content.Add(new KeyValuePair<string, string>("skipshared", "false"));
            content.Add(new KeyValuePair<string, string>("regexp", ""));
            content.Add(new KeyValuePair<string, string>("symtyp", "con"));
            content.Add(new KeyValuePair<string, string>("symtyp", "var"));
            content.Add(new KeyValuePair<string, string>("symtyp", "per"));
            content.Add(new KeyValuePair<string, string>("dattyp", ""));

            // The request goes to the action URL of the form found by name, and the results are
            // appended to the cache.
            await GetSymbolList(form.Action, content);
        }

        /// <summary>
        /// Get symbol based on name, type and blockurl
        /// </summary>
        /// <param name="name"></param>
        /// <param name="symbolType"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<RobSymbol> GetSymbolAsync(string name, string symbolType, string url)
        {
            RobSymbol symbol = null;
            lock (_rapidSymbols)
            {
                // The trailing "/" makes "RAPID/T_ROB1" match SymbUrl "RAPID/T_ROB1/reg1" but not
                // "RAPID/T_ROB10/reg1"; name and symbol type compare ignoring case.
                symbol = _rapidSymbols.Where(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && s.SymbolType.Equals(symbolType, StringComparison.OrdinalIgnoreCase) && s.SymbUrl.StartsWith(url + "/", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (symbol != null)
                {
                    return symbol;
                }
            }
            // The lock is released before awaiting the search; the second lookup returns null if
            // the block still lacks the symbol.
            await GetSymbolsAsync(url);

            lock (_rapidSymbols)
            {
                return _rapidSymbols.Where(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && s.SymbolType.Equals(symbolType, StringComparison.OrdinalIgnoreCase) && s.SymbUrl.StartsWith(url + "/", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Notifications are ignored; this domain only reads on demand.
        /// </summary>
        protected override void SubscriptionCallBack(AppState data)
        {
        }

        public object CreateType(RobSymbol robSymbol)
        {
            // Only "var" and "per" produce typed wrappers, built with the symbol's data type URL;
            // every other code, "con" included, returns the RobSymbol itself, so callers must
            // check the runtime type.
            switch (robSymbol.SymbolType)
            {
                case "var":
                    return new Variable(_transport, robSymbol, robSymbol.DataTypeUrl);
                case "per":
                    return new Persistent(_transport, robSymbol, robSymbol.DataTypeUrl);
                case "udef":
                    return robSymbol;
                case "atm":
                    return robSymbol;
                case "rec":
                    return robSymbol;
                case "ali":
                    return robSymbol;
                case "rcp":
                    return robSymbol;
                case "con":
                    return robSymbol;
                case "par":
                    return robSymbol;
                case "lab":
                    return robSymbol;
                case "for":
                    return robSymbol;
                case "fun":
                    return robSymbol;
                case "prc":
                    return robSymbol;
                case "trp":
                    return robSymbol;
                case "mod":
                    return robSymbol;
                case "tsk":
                    return robSymbol;
                case "any":
                    return robSymbol;
                default:
                    return robSymbol;
            }
        }

        protected override EventArgs GetEventArgs()
        {
            return EventArgs.Empty;
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
