// Stand-in for the Windows COM control "Microsoft Script Control" (MSScriptControl, msscript.ocx), which
// can't be had off Windows. It holds only what the application calls: Language, AddCode, Procedures (Count,
// 1-based indexer, HasReturnValue) and Eval. AddCode reads the Function/Sub blocks of VBScript code (a
// Function has a return value, a Sub none) and throws on a block left open; Eval, which would need a VBScript
// interpreter, throws.
using System;
using System.Collections;
using System.Runtime.InteropServices;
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
        private readonly bool hasReturnValue;

        internal Procedure(bool hasReturnValue)
        {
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
            get { return (Procedure)list[index - 1]; }
        }
    }

    /// <summary>The control.</summary>
    public class ScriptControlClass : ScriptControl
    {
        private readonly Procedures procedures = new Procedures();

        private static readonly Regex block = new Regex(@"^\s*(end\s+)?(function|sub)\b", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        public string Language { get; set; }

        public Procedures Procedures
        {
            get { return procedures; }
        }

        /// <summary>Adds the Function and Sub blocks of the code to Procedures; throws on a block left open.</summary>
        public void AddCode(string Code)
        {
            string openKind = null;
            foreach (Match m in block.Matches(Code))
            {
                string kind = m.Groups[2].Value.ToLower();
                if (m.Groups[1].Success)
                {
                    if (openKind != kind)
                        throw new COMException("Expected statement");
                    procedures.list.Add(new Procedure(kind == "function"));
                    openKind = null;
                }
                else if (openKind != null)
                    throw new COMException("Expected 'End'");
                else
                    openKind = kind;
            }
            if (openKind != null)
                throw new COMException("Expected 'End'");
        }

        /// <summary>Evaluating an expression needs a VBScript interpreter, which this stand-in lacks.</summary>
        public object Eval(string Expression)
        {
            throw new NotSupportedException("Eval is not available in this stand-in for the Script Control.");
        }
    }
}
