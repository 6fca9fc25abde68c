// Stand-in for the Windows COM control "Microsoft Script Control" (MSScriptControl, msscript.ocx), which
// can't be had off Windows. It holds only what the application calls: Language, AddCode, Procedures (Count,
// 1-based indexer, HasReturnValue) and Eval. AddCode really reads the Function/Sub blocks of VBScript code (a
// Function has a return value, a Sub none) and throws on a block left open or closed wrongly, as the control
// does; Eval, which would need a VBScript interpreter, throws.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace MSScriptControl
{
    /// <summary>The control's interface.</summary>
    public interface ScriptControl
    {
        string Language { get; set; }
        Procedures Procedures { get; }
        void AddCode(string Code);
        object Eval(string Expression);
    }

    /// <summary>A procedure (Function or Sub) of the code added.</summary>
    public class Procedure
    {
        internal readonly string name;
        private readonly bool hasReturnValue;

        internal Procedure(string name, bool hasReturnValue)
        {
            this.name = name;
            this.hasReturnValue = hasReturnValue;
        }

        /// <summary>True for a Function, false for a Sub.</summary>
        public bool HasReturnValue
        {
            get { return hasReturnValue; }
        }
    }

    /// <summary>The procedures of the code added, numbered from 1.</summary>
    public class Procedures
    {
        internal readonly ArrayList list = new ArrayList();

        public int Count
        {
            get { return list.Count; }
        }

        public Procedure this[int index]
        {
            get
            {
                if (index < 1 || index > list.Count)
                    throw new COMException("Subscript out of range");
                return (Procedure)list[index - 1];
            }
        }
    }

    /// <summary>The control: VBScript only.</summary>
    public class ScriptControlClass : ScriptControl
    {
        private string language = "";
        private readonly Procedures procedures = new Procedures();

        private static readonly Regex openBlock = new Regex(@"^(?:(?:public(?:\s+default)?|private)\s+)?(function|sub)\b\s*(\[[^\]]*\]|[a-z][a-z0-9_]*)?", RegexOptions.IgnoreCase);
        private static readonly Regex closeBlock = new Regex(@"^end\s+(function|sub)\b", RegexOptions.IgnoreCase);

        public string Language
        {
            get { return language; }
            set
            {
                if (value == null || value.Trim().ToLower() != "vbscript")
                    throw new NotSupportedException("Only VBScript is available in this stand-in for the Script Control.");
                language = value;
            }
        }

        public Procedures Procedures
        {
            get { return procedures; }
        }

        /// <summary>Adds the Function and Sub blocks of the code to Procedures; throws on a block left open or closed wrongly.</summary>
        public void AddCode(string Code)
        {
            if (language == "")
                throw new COMException("Language property not set");
            ArrayList found = new ArrayList();
            string openKind = null;
            string openName = null;
            int lineNo = 0;
            foreach (string line in LogicalLines(Code ?? ""))
            {
                lineNo++;
                foreach (string statement in Statements(line))
                {
                    Match close = closeBlock.Match(statement);
                    if (close.Success)
                    {
                        string kind = close.Groups[1].Value.ToLower();
                        if (openKind == null || openKind != kind)
                            throw new COMException("Expected " + (openKind == null ? "statement" : "'End " + Title(openKind) + "'") + " (line " + lineNo + ")");
                        found.Add(new Procedure(openName, openKind == "function"));
                        openKind = null;
                        continue;
                    }
                    Match open = openBlock.Match(statement);
                    if (open.Success)
                    {
                        if (openKind != null)
                            throw new COMException("Syntax error (line " + lineNo + ")");
                        if (open.Groups[2].Value == "")
                            throw new COMException("Expected identifier (line " + lineNo + ")");
                        openKind = open.Groups[1].Value.ToLower();
                        openName = open.Groups[2].Value.Trim('[', ']');
                        foreach (Procedure p in procedures.list)
                            if (String.Equals(p.name, openName, StringComparison.OrdinalIgnoreCase))
                                throw new COMException("Name redefined (line " + lineNo + ")");
                        foreach (Procedure p in found)
                            if (String.Equals(p.name, openName, StringComparison.OrdinalIgnoreCase))
                                throw new COMException("Name redefined (line " + lineNo + ")");
                    }
                }
            }
            if (openKind != null)
                throw new COMException("Expected 'End " + Title(openKind) + "'");
            procedures.list.AddRange(found);
        }

        /// <summary>Evaluating an expression needs a VBScript interpreter, which this stand-in lacks.</summary>
        public object Eval(string Expression)
        {
            throw new NotSupportedException("Eval is not available in this stand-in for the Script Control: \"" + Expression + "\" was not evaluated.");
        }

        #region reading VBScript
        private static string Title(string kind)
        {
            return kind == "function" ? "Function" : "Sub";
        }

        // Lines with their " _" continuations joined, comments (' and Rem) removed
        private static ArrayList LogicalLines(string code)
        {
            ArrayList lines = new ArrayList();
            StringBuilder current = new StringBuilder();
            foreach (string raw in code.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                string line = StripComment(raw);
                string trimmed = line.TrimEnd();
                if (trimmed.EndsWith(" _") || trimmed == "_")
                {
                    current.Append(trimmed.Substring(0, trimmed.Length - 1)).Append(' ');
                    continue;
                }
                current.Append(line);
                lines.Add(current.ToString());
                current.Length = 0;
            }
            if (current.Length > 0)
                lines.Add(current.ToString());
            return lines;
        }

        private static string StripComment(string line)
        {
            bool inString = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"')
                    inString = !inString;
                else if (c == '\'' && !inString)
                    return line.Substring(0, i);
            }
            return line;
        }

        // The statements of a line (split on ':' outside strings), trimmed, without Rem statements
        private static ArrayList Statements(string line)
        {
            ArrayList statements = new ArrayList();
            bool inString = false;
            int start = 0;
            for (int i = 0; i <= line.Length; i++)
            {
                if (i < line.Length && line[i] == '"')
                    inString = !inString;
                if (i == line.Length || (line[i] == ':' && !inString))
                {
                    string s = line.Substring(start, i - start).Trim();
                    if (Regex.IsMatch(s, @"^rem(\s|$)", RegexOptions.IgnoreCase))
                        break;
                    if (s != "")
                        statements.Add(s);
                    start = i + 1;
                }
            }
            return statements;
        }
        #endregion
    }
}
