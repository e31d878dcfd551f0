// Stand-in for the host program's plug-in API: expression terms and linear input.
using System;
using System.Collections.Generic;
using System.Text;

namespace SMath.Manager
{
    /// <summary>
    /// Models an expression as postfix Terms: each root follows its operands, and a Variable or Id
    /// term takes no operands while any other takes ArgsCount of them. TermsConverter parses linear
    /// text by recursive descent, with one Binary level per Levels entry from loosest to tightest,
    /// then unary minus and right-associative ^, and emits each term after its operands, so "a+b*c"
    /// gives a, b, c, *, +. Expression.Split walks back from a root, and Span counts terms until
    /// every open operand slot is filled; for that output, Split at the + gives [a] and [b, c, *]
    /// with termsUsed 4. The decimal symbol and argument separator come from GlobalParams, and
    /// Converter swaps them outside double-quoted strings. Functions holds the plain names the
    /// parser emits for built-ins.
    /// </summary>
    public enum TermType
    {
        Operator,
        Function,
        Group,
        Variable,
        Id
    }

    /// <summary>
    /// One term of a postfix expression.
    /// </summary>
    public class Term
    {
        public Term(string text, TermType type, int argsCount)
        {
            Text = text;
            Type = type;
            ArgsCount = argsCount;
        }

        public string Text { get; }
        public TermType Type { get; }
        public int ArgsCount { get; }
    }

    public enum OptimizationType
    {
        No_Optimization
    }

    /// <summary>
    /// Walks postfix terms.
    /// </summary>
    public static class Expression
    {
        /// <summary>
        /// Returns one term array per operand of terms[position], in argument order;
        /// termsUsed gets the number of terms they span.
        /// </summary>
        public static Term[][] Split(Term[] terms, int position, ref int termsUsed)
        {
            Term[][] operands = new Term[OperandCount(terms[position])][];
            int end = position - 1;
            for (int k = operands.Length - 1; k >= 0; k--)
            {
                int length = Span(terms, end);
                operands[k] = new Term[length];
                Array.Copy(terms, end - length + 1, operands[k], 0, length);
                end -= length;
            }
            termsUsed = position - 1 - end;
            return operands;
        }

        static int OperandCount(Term term)
        {
            return term.Type == TermType.Variable || term.Type == TermType.Id ? 0 : term.ArgsCount;
        }

        /// <summary>
        /// Number of terms of the subexpression whose root is terms[last].
        /// </summary>
        static int Span(Term[] terms, int last)
        {
            int i = last;
            for (int open = 1; open > 0; i--)
            {
                if (i < 0)
                    throw new ArgumentException("Incomplete expression.");
                open += OperandCount(terms[i]) - 1;
            }
            return last - i;
        }
    }

    /// <summary>
    /// Reads linear input into postfix terms.
    /// Numbers, names and "strings" are Variable terms; f(a, b) is Function "f" with 2 arguments;
    /// (a) is Group "(" with 1; binary operators (: = &lt; &gt; ≤ ≥ ≠ + - * / ^) have 2, unary minus 1.
    /// </summary>
    public static class TermsConverter
    {
        static readonly string[] Levels = { ":=", "<>≤≥≠", "+-", "*/" };

        public static Term[] ToTerms(string text)
        {
            Reader reader = new Reader(text);
            reader.Binary(0);
            if (reader.Peek() != '\0')
                reader.Fail();
            return reader.Output.ToArray();
        }

        class Reader
        {
            readonly string text;
            int pos;
            public readonly List<Term> Output = new List<Term>();

            public Reader(string text)
            {
                this.text = text ?? throw new ArgumentNullException(nameof(text));
            }

            /// <summary>
            /// Next non-blank character, '\0' at the end.
            /// </summary>
            public char Peek()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    pos++;
                return pos < text.Length ? text[pos] : '\0';
            }

            public void Fail()
            {
                throw new FormatException(pos < text.Length
                    ? string.Format("Unexpected '{0}' at {1}.", text[pos], pos)
                    : "Unexpected end of expression.");
            }

            void Expect(char c)
            {
                if (Peek() != c)
                    Fail();
                pos++;
            }

            void Add(string name, TermType type, int argsCount)
            {
                Output.Add(new Term(name, type, argsCount));
            }

            public void Binary(int level)
            {
                if (level == Levels.Length)
                {
                    Unary();
                    return;
                }
                Binary(level + 1);
                while (Peek() != '\0' && Levels[level].IndexOf(text[pos]) >= 0)
                {
                    string op = text[pos++].ToString();
                    Binary(level + 1);
                    Add(op, TermType.Operator, 2);
                }
            }

            void Unary()
            {
                if (Peek() == '-')
                {
                    pos++;
                    Unary();
                    Add("-", TermType.Operator, 1);
                    return;
                }
                Primary();
                if (Peek() == '^')
                {
                    pos++;
                    Unary();
                    Add("^", TermType.Operator, 2);
                }
            }

            void Primary()
            {
                char c = Peek();
                char dec = GlobalParams.DecimalSymbol;
                int start = pos;
                if (c == '(')
                {
                    pos++;
                    Binary(0);
                    Expect(')');
                    Add("(", TermType.Group, 1);
                }
                else if (c == '"')
                {
                    pos = text.IndexOf('"', pos + 1) + 1;
                    if (pos == 0)
                    {
                        pos = start;
                        Fail();
                    }
                    Add(text.Substring(start, pos - start), TermType.Variable, 0);
                }
                else if (char.IsDigit(c) || c == dec && pos + 1 < text.Length && char.IsDigit(text[pos + 1]))
                {
                    while (pos < text.Length && char.IsDigit(text[pos]))
                        pos++;
                    if (pos < text.Length && text[pos] == dec)
                        pos++;
                    while (pos < text.Length && char.IsDigit(text[pos]))
                        pos++;
                    Add(text.Substring(start, pos - start), TermType.Variable, 0);
                }
                else if (char.IsLetter(c) || c == '_' || c == '∞' || c == '#')
                {
                    pos++;
                    while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == dec))
                        pos++;
                    string name = text.Substring(start, pos - start);
                    if (pos < text.Length && text[pos] == '(')
                    {
                        pos++;
                        int count = 0;
                        if (Peek() != ')')
                        {
                            for (count = 1; ; count++, pos++)
                            {
                                Binary(0);
                                if (Peek() != GlobalParams.ArgumentsSeparator)
                                    break;
                            }
                        }
                        Expect(')');
                        Add(name, TermType.Function, count);
                    }
                    else
                        Add(name, TermType.Variable, 0);
                }
                else
                    Fail();
            }
        }
    }

    /// <summary>
    /// Converts expression text between number formats.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Replaces decimal symbol and argument separator outside "strings".
        /// </summary>
        public static string CorrectExpressionString(string expr, char decStd, char decCur, char sepStd, char sepCur)
        {
            StringBuilder result = new StringBuilder(expr.Length);
            bool quoted = false;
            foreach (char c in expr)
            {
                if (c == '"')
                    quoted = !quoted;
                result.Append(quoted ? c : c == decStd ? decCur : c == sepStd ? sepCur : c);
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// Names of the built-in functions, as ToTerms gives them.
    /// </summary>
    public static class Functions
    {
        public static string Abs => "abs";
        public static string Arccos => "arccos";
        public static string Arccosec => "arccsc";
        public static string Arcctg => "arccot";
        public static string Arch => "arcosh";
        public static string Arcsec => "arcsec";
        public static string Arcsin => "arcsin";
        public static string Arctg => "arctan";
        public static string Arcth => "arcoth";
        public static string Arsh => "arsinh";
        public static string Arth => "artanh";
        public static string Ch => "cosh";
        public static string Cos => "cos";
        public static string Cosec => "csc";
        public static string CosecH => "csch";
        public static string Ctg => "cot";
        public static string Cth => "coth";
        public static string Det => "det";
        public static string Diff => "diff";
        public static string El => "el";
        public static string Exp => "exp";
        public static string For => "for";
        public static string If => "if";
        public static string Int => "int";
        public static string Line => "line";
        public static string Ln => "ln";
        public static string Log => "log";
        public static string Mat => "mat";
        public static string Nthroot => "nthroot";
        public static string Product => "product";
        public static string Range => "range";
        public static string Sec => "sec";
        public static string Sech => "sech";
        public static string Sh => "sinh";
        public static string Sin => "sin";
        public static string Sqrt => "sqrt";
        public static string Sum => "sum";
        public static string Sys => "sys";
        public static string Tg => "tan";
        public static string Th => "tanh";
        public static string Transpose => "transpose";
        public static string While => "while";
    }
}
