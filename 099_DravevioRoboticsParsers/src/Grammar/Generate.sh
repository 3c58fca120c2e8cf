#!/bin/sh
# Regenerates the committed C# lexers and parsers from the grammars with the ANTLR 4.7.2 tool
# (Debian package antlr4, Java). Only the lexers and parsers are kept: the listener and visitor
# files in src/ (IRapidListener, RapidBaseListener, IRapidVisitor, RapidBaseVisitor,
# IIpsParserListener, IpsParserBaseListener) stay as they are.
set -e
cd "$(dirname "$0")"
tmp=$(mktemp -d)
antlr4 -Dlanguage=CSharp -listener -visitor -o "$tmp/rapid" Rapid.g4
antlr4 -Dlanguage=CSharp -listener -no-visitor -o "$tmp/ips" IpsLexer.g4 IpsParser.g4
cp "$tmp/rapid/RapidLexer.cs" "$tmp/rapid/RapidParser.cs" "$tmp/ips/IpsLexer.cs" "$tmp/ips/IpsParser.cs" .
rm -rf "$tmp"
