/*
 * Lexes and parses RAPID source with ANTLR and, for full parses, runs semantic walks over the
 * tree. Symbol lookup rests on static state built once: a single SymbolTable plus a RobApi2Scope
 * under its global scope, and every Load and Setup method replaces that scope wholesale. Each full
 * parse stacks a fresh ParserScope on that controller scope, or on a settings object's own scope,
 * and makes it the table's current scope. Parse and GetDom share one pipeline: syntax errors end
 * the run early, otherwise a routine walk and a typing walk follow, and GetDom adds a third walk
 * that builds the Module. Messages flow through the static ErrorMessageFactory, whose file and
 * listener each call resets.
 */
using Dravevio.Robotics.Parsers.Rapid.Dom;
using Dravevio.Robotics.Parsers.Rapid.RobApi2;
using Dravevio.Robotics.Parsers.Rapid.Table;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dravevio.Robotics.Parsers.Rapid
{
    public class AntlrRapidParser
    {
        /// <summary>
        /// Created once and never replaced; each full parse only swaps its current scope for a new
        /// ParserScope.
        /// </summary>
        private readonly static SymbolTable _symbolTable;
        /// <summary>
        /// Controller-level scope that parse scopes hang from; every Load method and SetupEmpty
        /// build a new one rather than add to the old one.
        /// </summary>
        private static RobApi2Scope _robApi2Scope;

        /// <summary>
        /// Starts with an empty controller scope so GetSymbol and parsing work before any symbols
        /// are loaded.
        /// </summary>
        static AntlrRapidParser()
        {
            _symbolTable = new SymbolTable();
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
        }

        /// <summary>
        /// Without settings, lookup goes through the static controller scope; with settings, it
        /// goes through that object's own scope, so the two sets of loaded symbols stay apart.
        /// </summary>
        public static Symbol GetSymbol(string name, AntlrRapidParserSettings settings = null)
        {
            if (settings == null)
            {
                if (_robApi2Scope != null)
                {
                    return _robApi2Scope.Resolve(name);
                }
            }
            else
            {
                return settings.GetSymbol(name);
            }
            return null;
        }

        /// <summary>
        /// Fetches all data from the address, keeps a copy in a temp file, then loads it into a
        /// fresh scope, dropping previously loaded symbols.
        /// </summary>
        public static async Task LoadSymbolsByRobApi2(string address)
        {
            var api2Rapid = new RobApi2Rapid();
            var data = await api2Rapid.GetAll(address);
            await data.WriteToTempFile();
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
            _robApi2Scope.Load(data);
            Console.WriteLine("done loading robapi2 symbols");
        }


        /// <summary>
        /// Same replacement as the RobApi2 path, but the data comes from a file and no temp copy is
        /// written.
        /// </summary>
        public static async Task LoadSymbolsByFile(string path)
        {
            var api2data = await RobApi2Data.LoadFromFile(path);
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
            _robApi2Scope.Load(api2data);
        }

        /// <summary>
        /// Same as LoadSymbolsByFile, with the data read from the given stream.
        /// </summary>
        public static async Task LoadSymbolsByStream(Stream stream)
        {
            var api2data = await RobApi2Data.LoadFromStream(stream);
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
            _robApi2Scope.Load(api2data);
        }
        /// <summary>
        /// Replaces the controller scope with one loaded from RobApi2Data's default data set.
        /// </summary>
        public static async Task LoadDefault()
        {
            var api2data = await RobApi2Data.LoadDefault();
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
            _robApi2Scope.Load(api2data);
        }
        /// <summary>
        /// Like LoadDefault, using RobApi2Data's S4 data set.
        /// </summary>
        public static async Task LoadDefaultS4()
        {
            var api2data = await RobApi2Data.LoadDefaultS4();
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
            _robApi2Scope.Load(api2data);
        }

        /// <summary>
        /// Discards loaded symbols: later parses see only the global scope through an empty
        /// controller scope.
        /// </summary>
        public static void SetupEmpty()
        {
            _robApi2Scope = new RobApi2Scope(_symbolTable.GetGlobalScope());
        }

        /// <summary>
        /// returns the SymbolTable with a clean parser scope
        /// </summary>
        private static SymbolTable GetCleanSymbolTable()
        {
            // When the controller scope has a task scope, that task scope sits between it and the
            // parse scope; otherwise the parse scope hangs straight off the controller scope.
            IScope parentScope = _robApi2Scope;
            if (_robApi2Scope.CurrentTaskScope != null)
            {
                parentScope = _robApi2Scope.CurrentTaskScope;
            }
            // A new ParserScope per call; the same shared table is returned each time, with only
            // its current scope changed.
            var parserScope = new ParserScope(parentScope);
            _symbolTable.SetCurrentScope(parserScope);
            return _symbolTable;
        }

        /// <summary>
        /// Syntax-only check of text against the expression rule; no symbol table or walks are
        /// involved, so names are not resolved.
        /// </summary>
        public static IEnumerable<ErrorMessage> ParseExpression(string text, string fileName = "N/a")
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            // Sets the file name that ErrorMessageFactory attaches to the messages it creates from
            // here on.
            ErrorMessageFactory.SetFile(fileName);

            RapidErrorListner myErrorListner = new RapidErrorListner();
            RapidLexer lexer = new RapidLexer(new AntlrInputStream(text));
            // Dropping ANTLR's default console listener makes myErrorListner the only receiver of
            // lexer errors; the parser repeats this for its own errors.
            lexer.RemoveErrorListeners();
            lexer.AddErrorListener(myErrorListner);
            CommonTokenStream tokens = new CommonTokenStream(lexer);
            RapidParser parser = new RapidParser(tokens);
            parser.RemoveErrorListeners();
            parser.AddErrorListener(myErrorListner);

            var tree = parser.expression();

            Console.WriteLine("parse done");

            Console.WriteLine(stopWatch.ElapsedMilliseconds);

            return myErrorListner.GetErrors();
        }

        /// <summary>
        /// Returns null when the module does not parse; the syntax, semantic and R903 messages go
        /// into <paramref name="errors"/> when the caller passes a list.
        /// </summary>
        public static Module GetDom(string text, string fileName = "N/a", AntlrRapidParserSettings settings = null, List<ErrorMessage> errors = null)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            ErrorMessageFactory.SetFile(fileName);

            RapidErrorListner myErrorListner = new RapidErrorListner();
            RapidLexer lexer = new RapidLexer(new AntlrInputStream(text));
            lexer.RemoveErrorListeners();
            lexer.AddErrorListener(myErrorListner);
            CommonTokenStream tokens = new CommonTokenStream(lexer);
            RapidParser parser = new RapidParser(tokens);
            parser.RemoveErrorListeners();
            parser.AddErrorListener(myErrorListner);

            var tree = parser.rapidFile();

            Console.WriteLine("parse done");

            Console.WriteLine(stopWatch.ElapsedMilliseconds);

            // Syntax errors stop here; semantic walks on a broken tree are never attempted.
            if (myErrorListner.GetErrors().Count() > 0)
            {
                // With no caller list, syntax errors are discarded and the null return is the only
                // sign of failure.
                errors?.AddRange(myErrorListner.GetErrors());
                return null;
            }

            try
            {
                ErrorMessageListner listner = new ErrorMessageListner();
                ParseTreeWalker parseTreeWalker = new ParseTreeWalker();
                SymbolTable symbolTable = null;

                // Settings decide the scope chain: null uses the static controller scope,
                // otherwise the settings object's own table and optional scopes are used.
                if (settings == null)
                {
                    symbolTable = GetCleanSymbolTable();
                }
                else
                {
                    symbolTable = settings.GetCleanSymbolTable();
                }

                // One ParserData instance is handed to every walker, so whatever a walk stores
                // there is visible to the walks after it.
                ParserData parserData = new ParserData();

                SymbolTableBuilderRoutine routineWalker = new SymbolTableBuilderRoutine(symbolTable, parserData);


                // Registered before the first walk so that messages the factory creates during the
                // walks are collected here.
                ErrorMessageFactory.SetListner(listner);

                // Walks run in this order over the same tree, table and ParserData, each seeing
                // what the earlier ones left there.
                parseTreeWalker.Walk(routineWalker, tree);

                Console.WriteLine("walk 1 done");

                Console.WriteLine(stopWatch.ElapsedMilliseconds);


                var typingWalker = new SymbolTableBuilder(symbolTable, parserData);

                parseTreeWalker.Walk(typingWalker, tree);

                Console.WriteLine("walk 2 done");

                Console.WriteLine(stopWatch.ElapsedMilliseconds);

                var domListner = new DomBuilder(symbolTable, parserData);

                parseTreeWalker.Walk(domListner, tree);

                Console.WriteLine("walk 3 done");

                Console.WriteLine(stopWatch.ElapsedMilliseconds);

                // Semantic messages are copied out only when all three walks finish; an exception
                // skips this and reports just R903.
                errors?.AddRange(listner.GetErrors());
                return domListner.Module;

            }
            catch (RapidParserException pe)
            {
                // Without a caller list, the R903 message lands in a throwaway list; messages the
                // listener gathered before the exception are not passed on.
                var list = errors ?? new List<ErrorMessage>();
                // Position is the line of the exception's start token, with column 0.
                list.Add(ErrorMessageFactory.Create("R903", pe.Message, pe.Start.Line, 0, Severity.Error));
                return null;
            }
            catch (Exception e)
            {
                var list = errors ?? new List<ErrorMessage>();
                list.Add(ErrorMessageFactory.Create("R903", e.Message, 1, 0, Severity.Error));

                return null;
            }
        }

        /// <summary>
        /// Runs the GetDom pipeline without the DOM walk and returns messages instead of a Module:
        /// syntax errors when there are any, otherwise the listener's messages from the two walks,
        /// or one R903 message if a walk throws.
        /// </summary>
        public static IEnumerable<ErrorMessage> Parse(string text, string fileName = "N/a", AntlrRapidParserSettings settings = null)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            ErrorMessageFactory.SetFile(fileName);

            RapidErrorListner myErrorListner = new RapidErrorListner();
            RapidLexer lexer = new RapidLexer(new AntlrInputStream(text));
            lexer.RemoveErrorListeners();
            lexer.AddErrorListener(myErrorListner);
            CommonTokenStream tokens = new CommonTokenStream(lexer);
            RapidParser parser = new RapidParser(tokens);
            parser.RemoveErrorListeners();
            parser.AddErrorListener(myErrorListner);

            var tree = parser.rapidFile();

            Console.WriteLine("parse done");

            Console.WriteLine(stopWatch.ElapsedMilliseconds);

            if (myErrorListner.GetErrors().Count() > 0)
            {
                return myErrorListner.GetErrors();
            }

            try
            {
                ErrorMessageListner listner = new ErrorMessageListner();
                ParseTreeWalker parseTreeWalker = new ParseTreeWalker();
                SymbolTable symbolTable = null;

                if (settings == null)
                {
                    symbolTable = GetCleanSymbolTable();
                }
                else
                {
                    symbolTable = settings.GetCleanSymbolTable();
                }

                ParserData parserData = new ParserData();

                SymbolTableBuilderRoutine routineWalker = new SymbolTableBuilderRoutine(symbolTable, parserData);


                ErrorMessageFactory.SetListner(listner);

                parseTreeWalker.Walk(routineWalker, tree);

                Console.WriteLine("walk 1 done");

                Console.WriteLine(stopWatch.ElapsedMilliseconds);


                var typingWalker = new SymbolTableBuilder(symbolTable, parserData);

                parseTreeWalker.Walk(typingWalker, tree);

                Console.WriteLine("walk 2 done");

                Console.WriteLine(stopWatch.ElapsedMilliseconds);

                return listner.GetErrors();

            }
            catch (RapidParserException pe)
            {
                return new List<ErrorMessage>() { ErrorMessageFactory.Create("R903", pe.Message, pe.Start.Line, 0, Severity.Error) };
            }
            catch (Exception e)
            {
                return new List<ErrorMessage>() { ErrorMessageFactory.Create("R903", e.Message, 1, 0, Severity.Error) };
            }
        }

        /// <summary>
        /// Syntax check over the whole-file rule with no symbol resolution; unlike Parse, it never
        /// touches the symbol table.
        /// </summary>
        public static IEnumerable<ErrorMessage> CheckSyntax(string text, string fileName = "N/a")
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            ErrorMessageFactory.SetFile(fileName);

            RapidErrorListner myErrorListner = new RapidErrorListner();
            RapidLexer lexer = new RapidLexer(new AntlrInputStream(text));
            lexer.RemoveErrorListeners();
            lexer.AddErrorListener(myErrorListner);
            CommonTokenStream tokens = new CommonTokenStream(lexer);
            RapidParser parser = new RapidParser(tokens);
            parser.RemoveErrorListeners();
            parser.AddErrorListener(myErrorListner);

            parser.rapidFile();

            Console.WriteLine("parse done");

            Console.WriteLine(stopWatch.ElapsedMilliseconds);

            return myErrorListner.GetErrors();
        }

        /// <summary>
        /// Loads controller types and instructions from a file into a new scope under the global
        /// scope, which becomes the parent of a new, empty controller scope.
        /// </summary>
        public static void LoadInstructions(string fileName)
        {
            // The file is opened twice because each loader call reads a whole stream; types go
            // first so instruction return and argument types can resolve against them in the same
            // scope.
            var loader = new ControllerTypesAndInstructionScope(_symbolTable.GetGlobalScope());
            using (FileStream fs = File.Open(fileName, FileMode.Open))
            {
                loader.DefaultTypes(fs);
            }
            using (FileStream fs = File.Open(fileName, FileMode.Open))
            {
                loader.DefaultProcs(fs);
            }
            _robApi2Scope = new RobApi2Scope(loader);
        }

        /// <summary>
        /// Loads controller variables from a file; their types resolve through the current
        /// controller scope, and the variables become the parent of a new controller scope.
        /// </summary>
        public static void LoadSymbols(string fileName)
        {
            // Built on the current controller scope, so call it after LoadInstructions or a Load
            // method; variables whose type does not resolve are skipped.
            var symbols = new ControllerSymbolScope(_robApi2Scope);
            using (FileStream fs = File.Open(fileName, FileMode.Open))
            {
                symbols.DefaultSymbols(fs);
            }
            _robApi2Scope = new RobApi2Scope(symbols);
        }

        public static void ConfigureErrorMessages(RapidErrorMessageConfig config)
        {
            // Forwards to the static ErrorMessageFactory, which all parse methods here share.
            ErrorMessageFactory.Configure(config);
        }

        public static void ConfigureErrorMessagesForOfflineSymbolTable()
        {
            // Lowers twelve message ids to Warning, then applies the config through the shared
            // factory like ConfigureErrorMessages.
            RapidErrorMessageConfig config = new RapidErrorMessageConfig();
            config.Configure("R213", Severity.Warning);
            config.Configure("R204", Severity.Warning);
            config.Configure("R202", Severity.Warning);
            config.Configure("R201", Severity.Warning);
            config.Configure("R210", Severity.Warning);
            config.Configure("R220", Severity.Warning);
            config.Configure("R221", Severity.Warning);
            config.Configure("R222", Severity.Warning);
            config.Configure("R224", Severity.Warning);
            config.Configure("R226", Severity.Warning);
            config.Configure("R230", Severity.Warning);
            config.Configure("R405", Severity.Warning);

            AntlrRapidParser.ConfigureErrorMessages(config);
        }
    }
}
