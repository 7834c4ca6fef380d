/*
 * Makes exception stack trace text shorter and easier to read. GetLines splits the text into
 * lines, and GetStackTraceInfo parses each line into method, file and line-number spans. The
 * private Demystify then prints each frame. Frames from a few framework namespaces collapse into
 * one marker, angle-bracket parts of method names are reduced by DemystifyMethod, and any leading
 * method or path that matches the previous frame is abbreviated. The public Demystify overloads
 * all feed that same pipeline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace WelneLio.Common
{
    public static class StackTraceFormatter
    {
        /// <summary>
        /// Method-name prefixes whose frames are hidden behind a single "--- prefix ---" marker
        /// line.
        /// </summary>
        private static readonly IEnumerable<string> _SpecialNamespaces = new[]
        {
            "System.Linq",
            "System.Reactive",
            "System.Runtime",
            "System.Threading"
        };


        public static string Demystify(this Exception ex) => Demystify(GetStackTraceInfo(ex.StackTrace));
        public static string Demystify(this string stackTrace) => Demystify(GetStackTraceInfo(stackTrace));
        public static void Demystify(this string stackTrace, StringBuilder sb) => Demystify(GetStackTraceInfo(stackTrace), sb);

        private static string Demystify(this IEnumerable<StackTraceLine> st)
        {
            var sb = new StringBuilder();

            Demystify(st, sb);

            return sb.ToString();
        }

        private static void Demystify(this IEnumerable<StackTraceLine> st, StringBuilder sb)
        {
            string prevSpecial = null;
            string prevMethod = null;
            string prevFile = null;

            foreach (var line in st)
            {
                // The first prefix in list order wins. A frame that isn't parsed has an empty
                // Method, matches no prefix and is printed as a normal frame.
                var sp = _SpecialNamespaces.FirstOrDefault(x => line.Method.StartsWith(x));
                if (sp != null)
                {
                    // A run of frames under the same prefix prints one marker. A normal frame
                    // resets prevSpecial, so a later run of that prefix prints the marker again.
                    if (prevSpecial != sp)
                    {
                        sb.Append("--- ");
                        sb.Append(sp);
                        sb.Append(" ---");
                        sb.AppendLine();
                        prevSpecial = sp;
                    }
                    continue;
                }

                sb.Append("  at ");
                var currentMethod = DemystifyMethod(line.Method);
                // The method is compared with the previous printed frame's method after
                // DemystifyMethod has run on both, so the shared prefix is measured on the
                // shortened names.
                sb.Append(Abbreviate(prevMethod, currentMethod, '.'));

                if (!string.IsNullOrEmpty(line.File))
                {
                    sb.Append(" in ");
                    sb.Append(Abbreviate(prevFile, line.File, '\\'));
                }

                if (line.LineNumber != null)
                {
                    sb.Append(" :");
                    sb.Append(line.LineNumber.GetValueOrDefault());
                }

                sb.AppendLine();

                prevSpecial = null;
                prevMethod = currentMethod;
                prevFile = line.File;
            }
        }

        /// <summary>
        /// Replaces the part s shares with prev, up to and including the last shared delimiter,
        /// with "-n-". Example: prev "A.B.C" and s "A.B.D" share delimiters at 1 and 3, break at
        /// index 4, and give "-4-D". With no shared delimiter, or with prev null, s is returned
        /// unchanged.
        /// </summary>
        internal static string Abbreviate(string prev, string s, char delimiter)
        {
            var indexToLastSplitPoint = -1;
            if (prev != null)
            {
                int i;
                for (i = 0; i < s.Length && i < prev.Length; i++)
                {
                    if (s[i] != prev[i]) break;
                    if (s[i] == delimiter) indexToLastSplitPoint = i;
                }
                // Identical strings abbreviate to the bare "-length-" marker. Example: "A.B"
                // against "A.B" gives "-3-".
                if (i == prev.Length && i == s.Length) indexToLastSplitPoint = i; // exact match
                else indexToLastSplitPoint++; // skip to next character
            }
            return (indexToLastSplitPoint <= 0) ? s : "-" + indexToLastSplitPoint + "-" + s.Substring(indexToLastSplitPoint);
        }

        /// <summary>
        /// A small state machine. State 0 copies characters; '&lt;' switches to state 1, which
        /// copies the bracketed name; '&gt;' switches to state 2, which skips text up to the next
        /// '.' or '('. That character is kept only if the brackets held a name. Example:
        /// "NS.C.&lt;Run&gt;d__5.MoveNext()" becomes "NS.C.Run.MoveNext()", and
        /// "NS.C.&lt;&gt;c.&lt;M&gt;b__0_0(x)" becomes "NS.C.M(x)".
        /// </summary>
        internal static string DemystifyMethod(string method)
        {
            var sb = new StringBuilder();
            var state = 0;
            var length = 0;
            foreach (var c in method)
            {
                switch (state)
                {
                    // copy 
                    case 0:
                        if (c == '<') state = 1;
                        else sb.Append(c);
                        break;
                    // under '<' ... '>'
                    case 1:
                        if (c == '>') state = 2; // copy if length > 0, skip otherwise
                        else
                        {
                            length++;
                            sb.Append(c);
                        }
                        break;
                    // under '>' ... ( ) '.'
                    case 2:
                        if (c == '.' || c == '(') // if('.'||'(') -> copy if length > 0, skip otherwise
                        {
                            if (length != 0) sb.Append(c);
                            length = 0;
                            state = 0;
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        internal static IEnumerable<StackTraceLine> GetStackTraceInfo(string s)
        {
            if (string.IsNullOrEmpty(s)) yield break;

            // When the text contains 場所, the method and file delimiters are both that marker and
            // the line delimiter is ":行 ". Otherwise the English " at ", " in " and ":line " are
            // used.
            var (atDelimiter, inDelimiter, lineDelimiter) = s.Contains("場所")
                ? (" 場所 ", " 場所 ", ":行 ")
                : (" at ", " in ", ":line ");

            foreach (var line in GetLines(s))
            {
                // Separator lines that begin with "---" are dropped before parsing.
                if (line.StartsWith("---")) continue;

                var at = line.IndexOf(atDelimiter);
                // A line without the at-delimiter is kept with empty spans, so its Method, File
                // and LineNumber read as empty or null.
                if (at < 0)
                {
                    yield return new StackTraceLine(line);
                    continue;
                }

                var atStart = at + atDelimiter.Length;
                var @in = line.IndexOf(inDelimiter, atStart);
                var inStart = @in + inDelimiter.Length;
                var lineNo = line.IndexOf(lineDelimiter, inStart);

                // With no in-delimiter, the method runs to the end of the line and the file span
                // stays empty.
                var methodLast = @in < 0 ? line.Length : @in;
                var method = Span.Between(atStart, methodLast);

                var fileLast = lineNo < 0 ? line.Length : lineNo;
                var file = @in >= 0 ? Span.Between(inStart, fileLast) : default(Span);

                if (lineNo < 0)
                {
                    yield return new StackTraceLine(line, method, file);
                }
                else
                {
                    var lineNoStart = lineNo + lineDelimiter.Length;
                    yield return new StackTraceLine(line, method, file, Span.Between(lineNoStart, line.Length));
                }
            }
        }

        /// <summary>
        /// Splits on any run of CR and LF characters, so blank lines disappear. Example:
        /// "a\r\n\r\nb" yields "a" and "b". Text before a leading break yields one empty string.
        /// </summary>
        internal static IEnumerable<string> GetLines(string s)
        {
            var prev = 0;
            for (var i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (c != '\n' && c != '\r') continue;

                yield return s.Substring(prev, i - prev);

                // skip consecutive line breaks
                do
                {
                    i++;
                } while (i < s.Length && (s[i] == '\n' || s[i] == '\r'));

                prev = i;
            }

            if (s.Length != prev) yield return s.Substring(prev, s.Length - prev);
        }


        /// <summary>
        /// Start and Length are stored as short, so offsets are expected to stay within 32767
        /// characters of the line start.
        /// </summary>
        internal readonly struct Span
        {
            public readonly short Start;
            public readonly short Length;

            public Span(int start, int length)
            {
                Start = (short)start;
                Length = (short)length;
            }

            public static Span Between(int start, int lastExclusive) => new Span(start, lastExclusive - start);
        }

        /// <summary>
        /// Keeps the raw line plus three spans into it. Method, File and LineNumber cut their
        /// substrings only when they are read, and LineNumber parses its digits with int.Parse each
        /// time.
        /// </summary>
        internal readonly struct StackTraceLine
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly string _line;

            private readonly Span _method;
            private readonly Span _file;
            private readonly Span _lineNumber;

            public string Line => _line;

            public StackTraceLine(string line)
            {
                _line = line;
                _method = default;
                _file = default;
                _lineNumber = default;
            }

            public StackTraceLine(string line, Span method, Span file)
            {
                _line = line;
                _method = method;
                _file = file;
                _lineNumber = default;
            }

            public StackTraceLine(string line, Span method, Span file, Span lineNumber)
            {
                _line = line;
                _method = method;
                _file = file;
                _lineNumber = lineNumber;
            }

            /// <summary>
            /// Debug display in the form "method / file / line".
            /// </summary>
            public override string ToString() => $"{Method} / {File} / {LineNumber}";

            /* Always Has */
            public bool IsStackFrame => _method.Length != 0;

            /* IsStackFrame => true */
            public string Method => Line.Substring(_method.Start, _method.Length);
            /* IsStackFrame => true */
            public string File => Line.Substring(_file.Start, _file.Length);
            /* IsStackFrame => true */
            public int? LineNumber => (_lineNumber.Length != 0) ? int.Parse(Line.Substring(_lineNumber.Start, _lineNumber.Length)) : default(int?);
        }
    }
}
