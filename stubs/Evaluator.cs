// Stand-in for the host program's evaluator of a math input: numbers with '.', "strings" and
// matrices [a, b; c, d] (rows split by ';', cells by ','; cells may be matrices again).
// A value is a double, a string or an object[,]; an error throws EvaluationException.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SMath.Manager
{
    public class EvaluationException : Exception
    {
        public int Position { get; }
        public EvaluationException(string message, int position) : base(message) { Position = position; }
    }

    public static class Evaluator
    {
        public static object Evaluate(string text)
        {
            int pos = 0;
            text = text ?? "";
            Skip(text, ref pos);
            if (pos == text.Length) throw new EvaluationException("The input is empty.", 0);
            object value = Value(text, ref pos);
            Skip(text, ref pos);
            if (pos < text.Length) throw new EvaluationException(string.Format("Unexpected '{0}'.", text[pos]), pos);
            return value;
        }

        static void Skip(string t, ref int p) { while (p < t.Length && char.IsWhiteSpace(t[p])) p++; }

        static object Value(string t, ref int p)
        {
            Skip(t, ref p);
            if (p == t.Length) throw new EvaluationException("A value is missing at the end.", p);
            char c = t[p];
            if (c == '[') return Matrix(t, ref p);
            if (c == '"')
            {
                int end = t.IndexOf('"', p + 1);
                if (end < 0) throw new EvaluationException("A string has no closing quote.", p);
                string s = t.Substring(p + 1, end - p - 1);
                p = end + 1;
                return s;
            }
            int start = p;
            if (c == '-' || c == '+') p++;
            while (p < t.Length && (char.IsLetterOrDigit(t[p]) || t[p] == '.' || t[p] == '_')) p++;
            string word = t.Substring(start, p - start);
            double d;
            if (word.Length > 0 && (char.IsDigit(word[word.Length - 1]) || word.EndsWith(".")) &&
                double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            if (word.Length == 0) throw new EvaluationException(string.Format("Unexpected '{0}'.", c), start);
            throw new EvaluationException(string.Format("'{0}' is not defined.", word), start);
        }

        static object Matrix(string t, ref int p)
        {
            int start = p++;
            var rows = new List<List<object>> { new List<object>() };
            while (true)
            {
                rows[rows.Count - 1].Add(Value(t, ref p));
                Skip(t, ref p);
                if (p == t.Length) throw new EvaluationException("A matrix has no closing ']'.", start);
                char c = t[p++];
                if (c == ']') break;
                if (c == ';') rows.Add(new List<object>());
                else if (c != ',') throw new EvaluationException(string.Format("Unexpected '{0}'.", c), p - 1);
            }
            var m = new object[rows.Count, rows[0].Count];
            for (int r = 0; r < rows.Count; r++)
            {
                if (rows[r].Count != rows[0].Count)
                    throw new EvaluationException("The rows of a matrix must have the same number of cells.", start);
                for (int k = 0; k < rows[r].Count; k++) m[r, k] = rows[r][k];
            }
            return m;
        }
    }
}
