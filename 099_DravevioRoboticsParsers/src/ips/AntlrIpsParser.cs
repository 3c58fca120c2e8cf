/*
 * Checks IPS configuration text and returns error messages. Parse checks one string, and
 * ParseFolder checks every .cfg file under a folder and its subfolders. Each check lexes and
 * parses with one IpsErrorListner receiving both lexer and parser errors, then walks the tree with
 * a SymbolTableBuilder to collect its errors. ErrorMessageFactory's static file name is set first,
 * so each message names its source.
 */
using Antlr4.Runtime.Tree;
using Antlr4.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.Robotics.Parsers.ips.Table;
using System.IO;

namespace Dravevio.Robotics.Parsers.ips
{
    public class AntlrIpsParser
	{
		public static IEnumerable<ErrorMessage> Parse(string text)
		{
            // The text comes from no file, so messages are tagged "N/a".
            ErrorMessageFactory.SetFile("N/a");
            IpsErrorListner listner = new IpsErrorListner();

            var lexer = new IpsLexer(new AntlrInputStream(text));
            // Removing the default listeners routes syntax errors only to the collecting listener,
            // for both lexer and parser.
            lexer.RemoveErrorListeners();
            lexer.AddErrorListener(listner);
            var tokenStream = new CommonTokenStream(lexer);
            var parser = new IpsParser(tokenStream);
            parser.RemoveErrorListeners();
            parser.AddErrorListener(listner);

            IpsParser.ConfigFileContext configFileContext = parser.configFile();
            // Any syntax error returns at once, so the symbol walk runs only on text without
            // syntax errors.
            if(listner.GetErrors().Count() > 0)
            {
                return listner.GetErrors();
            }

            try
            {
                ParseTreeWalker walker = new ParseTreeWalker();
                SymbolTableBuilder symbolTableBuilder = new SymbolTableBuilder();
                walker.Walk(symbolTableBuilder, configFileContext);
                return symbolTableBuilder.GetErrors();
            }
            catch (Exception exception)
            {
                return new List<ErrorMessage>() { ErrorMessageFactory.Create(exception.Message, 1, 0) };
            }
        }
        
        /// <summary>
        /// Unlike Parse, this keeps both syntax and symbol errors for each file and always runs the
        /// walk. Directory.GetFiles does not guarantee file order.
        /// </summary>
        public static IEnumerable<ErrorMessage> ParseFolder(string filePath)
        {
            List<ErrorMessage> errorMessages = new List<ErrorMessage>();

            GlobalScope scope = null;
            string[] files = Directory.GetFiles(filePath, "*.cfg", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                // Set before any message for this file is created, so every error names the file
                // it came from.
                ErrorMessageFactory.SetFile(file);
                string text = File.ReadAllText(file);
                IpsErrorListner listner = new IpsErrorListner();
                var lexer = new IpsLexer(new AntlrInputStream(text));
                lexer.RemoveErrorListeners();
                lexer.AddErrorListener(listner);
                var tokenStream = new CommonTokenStream(lexer);
                var parser = new IpsParser(tokenStream);
                parser.RemoveErrorListeners();
                parser.AddErrorListener(listner);

                IpsParser.ConfigFileContext configFileContext = parser.configFile();
                errorMessages.AddRange(listner.GetErrors());

                try
                {
                    ParseTreeWalker walker = new ParseTreeWalker();
                    SymbolTableBuilder symbolTableBuilder;
                    // The first file's builder creates the scope, and each later builder is given
                    // that same scope.
                    if (scope == null)
					{
                        symbolTableBuilder = new SymbolTableBuilder();
                    }
					else
                    {
                        symbolTableBuilder = new SymbolTableBuilder(scope);
                    }
                    // Taken before the walk, so the shared scope is kept even if this file's walk
                    // throws.
                    scope = symbolTableBuilder.Scope;

                    walker.Walk(symbolTableBuilder, configFileContext);
                    errorMessages.AddRange(symbolTableBuilder.GetErrors());
                }
                catch (Exception exception)
                {
                    errorMessages.Add(ErrorMessageFactory.Create(exception.Message, 1, 0));
                }
            }

            return errorMessages;
        }
    }
}
