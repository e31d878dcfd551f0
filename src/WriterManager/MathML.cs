/*
 * Turns an array of SMath terms into a MathML markup string. It walks the array from its last term
 * backward and picks a rendering by each term's type, name and argument count. For each argument
 * slice that Expression.Split returns, it calls itself again. After a term is rendered, the count
 * that Split reports through its ref parameter is subtracted from the position, so the terms that
 * made up that term's arguments are not rendered a second time at this level. Identifiers pass
 * through CorrectName, which turns a decimal symbol inside a name into a subscript.
 * BuildDoubleSideLine handles the definition and equality operators when their right side ends in
 * a Functions.Line term, and it calls back into ToMathML for both sides.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SMath.Manager;
using System.Text.RegularExpressions;
using System.Web;

namespace WriterManager
{
    /// <summary>
    /// Build MathML markup.
    /// </summary>
    public static class MathML
    {
        /// <summary>
        /// Convert list of <see cref="SMath.Manager.Term"/> to MathML markup.
        /// </summary>
        /// <param name="terms">List of terms.</param>
        /// <returns>MathML markup.</returns>
        public static string ToMathML(Term[] terms)
        {
            // Collects the markup of every term handled at this level; argument slices are
            // rendered by recursive calls and appended in place.
            StringBuilder MathML = new StringBuilder();
            // Simple viev evaluating all expression with output in MathML markup.
            for (int position = terms.Length - 1; position >= 0; position--)
            {
                // Filled by Expression.Split through its ref parameter and read at the end of the
                // loop body to jump past the terms this term consumed. It is reset to zero on
                // every pass, so a term that reports nothing moves the position back by one step
                // only.
                int TermArgs = 0;
                // The term's text is the dispatch key for every branch below; function names are
                // compared with the Functions constants and operators with literal symbols.
                string name = terms[position].Text;
                // Split is called for every term, variables included. In every branch below,
                // Arguments[0] is treated as the first or left operand, Arguments[1] as the second
                // or right, and so on. A branch that indexes past the returned length throws
                // IndexOutOfRangeException.
                Term[][] Arguments = Expression.Split(terms, position, ref TermArgs);
                // Operators are told apart first by argument count, then by symbol; a count other
                // than 0, 1 or 2 appends nothing but still moves the position by TermArgs.
                if (terms[position].Type == TermType.Operator)
                {
                    // Binary operators: most branches print left operand, symbol, right operand,
                    // and some wrap the three in an mrow so they group as one unit.
                    if (terms[position].ArgsCount == 2)
                    {
                        // Definition operator. The last term of the right-side slice is checked
                        // because, in this back-to-front scheme, that last term is the slice's
                        // outermost term.
                        if (name.Equals(":"))
                        {
                            // When the right side is a Functions.Line block, BuildDoubleSideLine
                            // puts the left side and the ≝ sign in a padded table so they line up
                            // with the block's rows. Otherwise both sides are written inline. An
                            // empty right slice would make the index -1 and throw.
                            if (Arguments[1][Arguments[1].Length - 1].Text.Equals(Functions.Line))
                                MathML.Append(BuildDoubleSideLine(Arguments[0], Arguments[1], "≝"));
                            else
                            {
                                MathML.Append(ToMathML(Arguments[0]));
                                MathML.Append("<mrow><mo stretchy=\"false\">≝</mo></mrow>");
                                MathML.Append(ToMathML(Arguments[1]));
                            }
                        }
                        else if (name.Equals("="))
                        {
                            // Same layout choice as the definition operator, with a plain equals
                            // sign.
                            if (Arguments[1][Arguments[1].Length - 1].Text.Equals(Functions.Line))
                                MathML.Append(BuildDoubleSideLine(Arguments[0], Arguments[1], "="));
                            else
                            {
                                MathML.Append(ToMathML(Arguments[0]));
                                MathML.Append("<mrow><mo stretchy=\"false\">=</mo></mrow>");
                                MathML.Append(ToMathML(Arguments[1]));
                            }
                        }
                        else if (name.Equals("/"))
                        {
                            // mfrac takes exactly two children, numerator then denominator, so
                            // each operand's markup, which may hold several elements, is wrapped
                            // in its own mrow.
                            MathML.Append("<mfrac>");
                            MathML.AppendFormat("<mrow>{0}</mrow>", ToMathML(Arguments[0]));
                            MathML.AppendFormat("<mrow>{0}</mrow>", ToMathML(Arguments[1]));
                            MathML.Append("</mfrac>");
                        }
                        else if (name.Equals("*"))
                        {
                            // The product is wrapped in one mrow so that an enclosing fraction or
                            // power sees it as a single child.
                            MathML.Append("<mrow>");
                            MathML.Append(ToMathML(Arguments[0]));
                            // A right factor whose first term starts with an apostrophe is printed
                            // upright at the variable branch, and here it follows the left factor
                            // with no dot. For example, 5*'m gives "5 m", while 5*x gives "5⋅x".
                            MathML.Append(Arguments[1][0].Text.StartsWith("'") ? "" : "<mo stretchy=\"false\">⋅</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                            MathML.Append("</mrow>");
                        }
                        else if (name.Equals("^"))
                        {
                            // The outer mrow makes the whole power one child; inside, msup needs
                            // exactly two children, base then exponent, hence the two inner mrow
                            // wrappers.
                            MathML.Append("<mrow>");
                            MathML.Append("<msup>");
                            MathML.AppendFormat("<mrow>{0}</mrow>", ToMathML(Arguments[0]));
                            MathML.AppendFormat("<mrow>{0}</mrow>", ToMathML(Arguments[1]));
                            MathML.Append("</msup>");
                            MathML.Append("</mrow>");
                        }
                        else if (name.Equals("@"))
                        {
                            // Renders like multiplication, except for one special case on the
                            // right side.
                            MathML.Append("<mrow>");
                            MathML.Append(ToMathML(Arguments[0]));
                            // When the right side is exactly the single term "#", only the left
                            // operand is written and the dot and right side are dropped. Any other
                            // right side is written as in the "*" branch, including the apostrophe
                            // rule.
                            if (Arguments[1].Length != 1 || Arguments[1][0].Text != "#")
                            {
                                MathML.Append(Arguments[1][0].Text.StartsWith("'") ? "" : "<mo stretchy=\"false\">⋅</mo>");
                                MathML.Append(ToMathML(Arguments[1]));
                            }
                            MathML.Append("</mrow>");
                        }
                        else if (name.Equals("†"))
                        {
                            // The dagger operator is displayed as a times sign (×) between the
                            // operands.
                            MathML.Append("<mrow>");
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">×</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                            MathML.Append("</mrow>");
                        }
                        else if (name.Equals("&"))
                        {
                            // Rendered as the logical AND symbol ∧.
                            MathML.Append("<mrow>");
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">∧</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                            MathML.Append("</mrow>");
                        }
                        else if (name.Equals("|"))
                        {
                            // Rendered as the logical OR symbol ∨.
                            MathML.Append("<mrow>");
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">∨</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                            MathML.Append("</mrow>");
                        }
                        else if (name.Equals("¤"))
                        {
                            // Rendered as the exclusive-or symbol ⊕.
                            MathML.Append("<mrow>");
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">⊕</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                            MathML.Append("</mrow>");
                        }
                        else if (name.Equals("≡"))
                        {
                            // Displayed with an "=" sign, not "≡", and follows the same
                            // Functions.Line check as the "=" branch.
                            if (Arguments[1][Arguments[1].Length - 1].Text.Equals(Functions.Line))
                                MathML.Append(BuildDoubleSideLine(Arguments[0], Arguments[1], "="));
                            else
                            {
                                MathML.Append(ToMathML(Arguments[0]));
                                MathML.Append("<mrow><mo stretchy=\"false\">=</mo></mrow>");
                                MathML.Append(ToMathML(Arguments[1]));
                            }
                        }
                        else if (name.Equals("<"))
                        {
                            MathML.Append(ToMathML(Arguments[0]));
                            // The angle bracket is written as the entity &lt; because a bare "<"
                            // inside the markup would be read as the start of a tag. The ">"
                            // branch below uses &gt; the same way.
                            MathML.Append("<mo stretchy=\"false\">&lt;</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                        }
                        else if (name.Equals("≤"))
                        {
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">≤</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                        }
                        else if (name.Equals(">"))
                        {
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">&gt;</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                        }
                        else if (name.Equals("≥"))
                        {
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">≥</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                        }
                        else if (name.Equals("≠"))
                        {
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">≠</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                        }
                        else if (name.Equals("∓"))
                        {
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">∓</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                        }
                        else if (name.Equals("±"))
                        {
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">±</mo>");
                            MathML.Append(ToMathML(Arguments[1]));
                        }
                        else
                        {
                            // Any other binary operator is printed by its own text inside mo,
                            // without the stretchy attribute and without entity escaping, between
                            // the two operands.
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.AppendFormat("<mo>{0}</mo>", name);
                            MathML.Append(ToMathML(Arguments[1]));
                        }
                    }
                    else if (terms[position].ArgsCount == 1)
                    {
                        // Unary operators: negation and the default case are prefix, the
                        // exclamation mark is postfix.
                        if (name.Equals("¬"))
                        {
                            // Negation sign first, then the operand.
                            MathML.Append("<mo stretchy=\"false\">¬</mo>");
                            MathML.Append(ToMathML(Arguments[0]));
                        }
                        else if (name.Equals("!"))
                        {
                            // The operand comes first and the "!" follows it, as in n!.
                            MathML.Append(ToMathML(Arguments[0]));
                            MathML.Append("<mo stretchy=\"false\">!</mo>");
                        }
                        else
                        {
                            // Any other unary operator text is placed in front of its operand; for
                            // example, a unary minus gives "−x".
                            MathML.AppendFormat("<mo stretchy=\"false\">{0}</mo>", name);
                            MathML.Append(ToMathML(Arguments[0]));
                        }
                    }
                    else if (terms[position].ArgsCount == 0)
                    {
                        // An operator with no arguments is written as its symbol only; Split has
                        // nothing to consume for it.
                        MathML.AppendFormat("<mo stretchy=\"false\">{0}</mo>", name);
                    }
                }
                else if (terms[position].Type == TermType.Function)
                {
                    // Functions with a dedicated layout are matched on name and argument count
                    // together. A known name with a count that no branch expects falls through to
                    // the generic name(args) form at the end.
                    if (name.Equals(Functions.Sqrt) && terms[position].ArgsCount == 1)
                    {
                        // msqrt draws the radical over the single argument; the mrow keeps a
                        // multi-element argument together under it.
                        MathML.Append("<msqrt>");
                        MathML.AppendFormat("<mrow>{0}</mrow>", ToMathML(Arguments[0]));
                        MathML.Append("</msqrt>");
                    }
                    else if (name.Equals(Functions.Nthroot) && terms[position].ArgsCount == 2)
                    {
                        // mroot expects the base as its first child and the index as its second.
                        // So Arguments[0] goes under the radical and Arguments[1] is the small
                        // index; nthroot(8, 3) is drawn as the cube root of 8.
                        MathML.Append("<mroot><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow><mrow>");
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("</mrow></mroot>");
                    }
                    else if (name.Equals(Functions.Abs) || name.Equals(Functions.Det) && terms[position].ArgsCount == 1)
                    {
                        // The argument is enclosed between vertical bars using mfenced with the
                        // same open and close character.
                        MathML.Append("<mfenced open=\"∣\" close=\"∣\">");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mfenced>");
                    }
                    else if (name.Equals(Functions.Exp) && terms[position].ArgsCount == 1)
                    {
                        // The elementary functions from here through arccsc share one pattern. The
                        // printed name is an mi, and the argument goes in parentheses built by
                        // mfenced. Only the printed name differs from branch to branch.
                        MathML.Append("<mi>exp</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Ln) && terms[position].ArgsCount == 1)
                    {
                        // Prints ln before the parenthesised argument.
                        MathML.Append("<mi>ln</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Log) && terms[position].ArgsCount == 1)
                    {
                        // One-argument logarithm: no base is shown.
                        MathML.Append("<mi>log</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Log) && terms[position].ArgsCount == 2)
                    {
                        // Two-argument logarithm: the second argument becomes the subscript base,
                        // and the first stays in parentheses. For example, log(8, 2) is drawn as
                        // log₂(8).
                        MathML.Append("<msub><mi>log</mi><mrow>" + ToMathML(Arguments[1]) + "</mrow></msub>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Sin) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>sin</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Cos) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>cos</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Tg) && terms[position].ArgsCount == 1)
                    {
                        // Functions.Tg is printed as tan; the branches below likewise print their
                        // own names, such as cot, sinh and cosh.
                        MathML.Append("<mi>tan</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Ctg) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>cot</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Sh) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>sinh</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Ch) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>cosh</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Th) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>tanh</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Cth) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>coth</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arcsin) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arcsin</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arccos) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arccos</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arctg) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arctan</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arcctg) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arccot</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arsh) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arcsinh</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arch) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arcosh</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arth) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arctanh</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arcth) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arccoth</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Sec) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>sec</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Cosec) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>csc</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Sech) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>sech</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.CosecH) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>csch</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arcsec) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arcsec</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Arccosec) && terms[position].ArgsCount == 1)
                    {
                        MathML.Append("<mi>arccsc</mi>");
                        MathML.Append("<mrow><mfenced open=\"(\" close=\")\"><mrow>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                    else if (name.Equals(Functions.Int) && terms[position].ArgsCount == 2)
                    {
                        // Indefinite integral: the integral sign, then the integrand Arguments[0],
                        // then "d", then the variable Arguments[1]; for example, int(x^2, x) gives
                        // ∫x² dx.
                        MathML.Append("<mrow>");
                        MathML.Append("<mrow><mo stretchy=\"false\">∫</mo>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mrow><mi>d</mi>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[1]) + "</mrow>");
                        MathML.Append("</mrow>");
                    }
                    else if (name.Equals(Functions.Int) && terms[position].ArgsCount == 4)
                    {
                        // Definite integral. munderover takes base, lower and upper in that order,
                        // so Arguments[2] is drawn below the sign and Arguments[3] above it. It is
                        // followed by the integrand and then d with the variable Arguments[1].
                        MathML.Append("<mrow><munderover><mo stretchy=\"false\">∫</mo>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[2]) + "</mrow>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[3]) + "</mrow>");
                        MathML.Append("</munderover>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mrow><mi>d</mi>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[1]) + "</mrow>");
                    }
                    else if (name.Equals(Functions.Diff) && terms[position].ArgsCount == 2)
                    {
                        // First derivative: the fraction d over d·variable, where the variable is
                        // Arguments[1], followed by the expression Arguments[0]; diff(f, x) gives
                        // d/dx f.
                        MathML.Append("<mrow>");
                        MathML.Append("<mfrac><mi>d</mi>");
                        MathML.Append("<mrow><mi>d</mi>" + ToMathML(Arguments[1]) + "</mrow>");
                        MathML.Append("</mfrac>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mrow>");
                    }
                    else if (name.Equals(Functions.Diff) && terms[position].ArgsCount == 3)
                    {
                        MathML.Append("<mrow>");
                        // Derivative of a given order. Arguments[2] is the order: it appears as
                        // the exponent of the numerator's d and again as an exponent in the
                        // denominator. The variable is Arguments[1] and the expression is
                        // Arguments[0].
                        MathML.Append("<mfrac><msup><mi>d</mi>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[2]) + "</mrow>");
                        MathML.Append("</msup><mrow><mi>d</mi><msup>" + ToMathML(Arguments[1]));
                        MathML.Append("<mrow>" + ToMathML(Arguments[2]) + "</mrow>");
                        MathML.Append("</msup></mrow></mfrac>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mrow>");
                    }
                    else if (name.Equals(Functions.El) && terms[position].ArgsCount == 2)
                    {
                        // Indexed element: Arguments[0] is the base and Arguments[1] the
                        // subscript, so el(v, 2) is drawn as v₂.
                        MathML.Append("<mrow><msub>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[1]) + "</mrow>");
                        MathML.Append("</msub></mrow>");
                    }
                    else if (name.Equals(Functions.El) && terms[position].ArgsCount == 3)
                    {
                        // With two indices, both are concatenated in one subscript without a
                        // separator, so el(M, 1, 2) is drawn as M with subscript 12.
                        MathML.Append("<mrow><msub>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[1]) + ToMathML(Arguments[2]) + "</mrow>");
                        MathML.Append("</msub></mrow>");
                    }
                    else if (name.Equals(Functions.Sum) && terms[position].ArgsCount == 1)
                    {
                        // Sum with one argument: a bare ∑ in front of the argument, with no
                        // limits.
                        MathML.Append("<mrow><mo stretchy=\"false\">∑</mo>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mrow>");
                    }
                    else if (name.Equals(Functions.Sum) && terms[position].ArgsCount == 4)
                    {
                        // Sum with limits. Below the sign goes "Arguments[1] = Arguments[2]",
                        // above it goes Arguments[3], and the summand Arguments[0] follows. For
                        // example, sum(i^2, i, 1, n) is drawn as ∑ from i=1 to n of i².
                        MathML.Append("<mrow><munderover><mo stretchy=\"false\">∑</mo>");
                        MathML.Append("<mrow><mrow>" + ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">=</mo>");
                        MathML.Append(ToMathML(Arguments[2]) + "</mrow></mrow>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[3]) + "</mrow></munderover>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mrow>");
                    }
                    else if (name.Equals(Functions.Product) && terms[position].ArgsCount == 1)
                    {
                        // Product with one argument: a bare ∏ in front of the argument.
                        MathML.Append("<mrow><mo stretchy=\"false\">∏</mo>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mrow>");
                    }
                    else if (name.Equals(Functions.Product) && terms[position].ArgsCount == 4)
                    {
                        // Same limit layout as the four-argument sum, with ∏ as the sign.
                        MathML.Append("<mrow><munderover><mo stretchy=\"false\">∏</mo>");
                        MathML.Append("<mrow><mrow>" + ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">=</mo>");
                        MathML.Append(ToMathML(Arguments[2]) + "</mrow></mrow>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[3]) + "</mrow></munderover>");
                        MathML.Append("<mrow>" + ToMathML(Arguments[0]) + "</mrow>");
                        MathML.Append("</mrow>");
                    }
                    else if (name.Equals(Functions.If) && terms[position].ArgsCount == 3)
                    {
                        // Conditional as a four-row table: "if" with the condition Arguments[0],
                        // the indented branch Arguments[1], "else", and the indented branch
                        // Arguments[2]. Every row has an empty cell before and after the content
                        // cell so the columns stay the same in each row.
                        MathML.Append("<mtable>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow><mstyle mathvariant=\"normal\"><mrow><mi>if</mi><mi>\u2004</mi></mrow></mstyle>" +
                            ToMathML(Arguments[0]) + "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow><mi>\u2003</mi>" +
                            ToMathML(Arguments[1]) + "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow><mstyle mathvariant=\"normal\"><mrow><mi>else</mi></mrow></mstyle></mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow><mi>\u2003</mi>" +
                            ToMathML(Arguments[2]) + "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("</mtable>");
                    }
                    else if (name.Equals(Functions.For) && terms[position].ArgsCount == 3)
                    {
                        // Three-argument loop: the header row reads "for Arguments[0] ∈
                        // Arguments[1]", and the body Arguments[2] is indented on a second row.
                        MathML.Append("<mtable>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow>" +
                            "<mstyle mathvariant=\"normal\"><mrow><mi>for</mi><mi>\u2004</mi></mrow></mstyle>" +
                            ToMathML(Arguments[0]) +
                            "<mrow><mo stretchy=\"false\">∈</mo></mrow>" +
                            ToMathML(Arguments[1]) +
                            "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow><mi>\u2003</mi>" +
                            ToMathML(Arguments[2]) + "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("</mtable>");
                    }
                    else if (name.Equals(Functions.For) && terms[position].ArgsCount == 4)
                    {
                        // Four-argument loop: the header lists the first three arguments separated
                        // by commas, and the body Arguments[3] is indented on the second row.
                        MathML.Append("<mtable>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow>" +
                            "<mstyle mathvariant=\"normal\"><mrow><mi>for</mi><mi>\u2004</mi></mrow></mstyle>" +
                            ToMathML(Arguments[0]) +
                            "<mi>,</mi>" +
                            ToMathML(Arguments[1]) +
                            "<mi>,</mi>" +
                            ToMathML(Arguments[2]) +
                            "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow><mi>\u2003</mi>" +
                            ToMathML(Arguments[3]) + "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("</mtable>");
                    }
                    else if (name.Equals(Functions.While) && terms[position].ArgsCount == 2)
                    {
                        // While loop: the header shows the condition Arguments[0], and the body
                        // Arguments[1] is indented below it, in the same table layout as the loops
                        // above.
                        MathML.Append("<mtable>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow>" +
                            "<mstyle mathvariant=\"normal\"><mrow><mi>while</mi><mi>\u2004</mi></mrow></mstyle>" +
                            ToMathML(Arguments[0]) +
                            "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("<mtr>" +
                            "<mtd></mtd>" +
                            "<mtd><mrow><mi>\u2003</mi>" +
                            ToMathML(Arguments[1]) + "</mrow></mtd>" +
                            "<mtd></mtd>" +
                            "</mtr>");
                        MathML.Append("</mtable>");
                    }
                    else if (name.Equals(Functions.Range) && terms[position].ArgsCount == 2)
                    {
                        MathML.Append("<mrow>" +
                            ToMathML(Arguments[0]) +
                            "</mrow>");
                        MathML.Append("<mstyle mathvariant=\"bold\"><mrow><mrow><mi>\u200A</mi><mn>.</mn><mn>.</mn></mrow></mrow></mstyle>");
                        MathML.Append("<mrow>" +
                            ToMathML(Arguments[1]) +
                            "</mrow>");
                    }
                    else if (name.Equals(Functions.Range) && terms[position].ArgsCount == 3)
                    {
                        // Three-argument range is printed in the order Arguments[0],
                        // ArgumentsSeparator, Arguments[2], "..", Arguments[1]. The third argument
                        // sits beside the first, and the second closes the range.
                        MathML.Append("<mrow>" +
                            ToMathML(Arguments[0]) +
                            "</mrow>");
                        MathML.Append("<mstyle mathvariant=\"bold\"><mrow><mrow>" +
                            "<mi>" + GlobalParams.ArgumentsSeparator.ToString() + "</mi>" +
                            "</mrow></mrow></mstyle>");
                        MathML.Append("<mrow>" +
                            ToMathML(Arguments[2]) +
                            "</mrow>");
                        MathML.Append("<mstyle mathvariant=\"bold\"><mrow><mrow><mn>.</mn><mn>.</mn></mrow></mrow></mstyle>");
                        MathML.Append("<mrow>" +
                            ToMathML(Arguments[1]) +
                            "</mrow>");
                    }
                    else if (name.Equals(Functions.Transpose) && terms[position].ArgsCount == 1)
                    {
                        // Transpose: the argument's markup is the base of an msup, with an
                        // upright-less mi "T" as the superscript.
                        MathML.Append("<mrow><msup>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mrow><mi>T</mi></mrow>");
                        MathML.Append("</msup></mrow>");
                    }
                    else if (name.Equals(Functions.Mat) && terms[position].ArgsCount > 2)
                    {
                        // Matrix in square brackets. Only Arguments[0] through Arguments[Length-3]
                        // are cells. The last argument's first term is parsed as the column count,
                        // and the argument before it is not read here.
                        MathML.Append("<mfenced open=\"[\" close=\"]\"><mrow><mtable><mtr><mtd>");
                        // Convert.ToInt32 throws FormatException if that text is not an integer. A
                        // count of zero makes the modulo below throw DivideByZeroException.
                        int Columns = System.Convert.ToInt32(Arguments[Arguments.Length - 1][0].Text);
                        for (int i = 0; i < Arguments.Length - 2; i++)
                        {
                            MathML.Append(ToMathML(Arguments[i]));
                            // No separator is written after the final cell. Otherwise a row break
                            // follows every Columns-th cell: with 6 cells and Columns = 3, a new
                            // row starts after i = 2, and i = 5 is the last cell.
                            if (i != Arguments.Length - 3)
                                if ((i + 1) % Columns == 0)
                                    MathML.Append("</mtd></mtr><mtr><mtd>");
                                else
                                    MathML.Append("</mtd><mtd>");
                        }
                        MathML.Append("</mtd></mtr></mtable></mrow></mfenced>");
                    }
                    else if (name.Equals(Functions.Sys) && terms[position].ArgsCount > 2)
                    {
                        MathML.Append("<mfenced open=\"{\" close=\"\" separators=\"\">");
                        MathML.Append("<mrow><mi>\u2006</mi><mtable columnalign=\"left\"><mtr><mtd>");
                        for (int i = 0; i < Arguments.Length - 2; i++)
                        {
                            // Closes the previous row and its empty second cell before each
                            // argument after the first, so the first row is opened once outside
                            // the loop.
                            if (i > 0)
                                MathML.Append("</mtd><mtd></mtd></mtr><mtr><mtd>");
                            MathML.Append(ToMathML(Arguments[i]));
                        }
                        MathML.Append("</mtd><mtd></mtd></mtr></mtable></mrow>");
                        MathML.Append("</mfenced>");
                    }
                    else if (name.Equals(Functions.Line) && terms[position].ArgsCount > 2)
                    {
                        // Same row layout as the system branch, but the left fence is a vertical
                        // bar. BuildDoubleSideLine pads its own table to match this block's row
                        // count.
                        MathML.Append("<mfenced open=\"|\" close=\"\" separators=\"\">");
                        MathML.Append("<mrow><mi>\u2006</mi><mtable columnalign=\"left\"><mtr><mtd>");
                        for (int i = 0; i < Arguments.Length - 2; i++)
                        {
                            if (i > 0)
                                MathML.Append("</mtd><mtd></mtd></mtr><mtr><mtd>");
                            MathML.Append(ToMathML(Arguments[i]));
                        }
                        MathML.Append("</mtd><mtd></mtd></mtr></mtable></mrow>");
                        MathML.Append("</mfenced>");
                    }
                    else if (terms[position].ArgsCount > 2 && name.Equals("cases"))
                    {
                        // Piecewise definition. The arguments before the last two are read as
                        // value and condition pairs, each pair shown as "value if condition" in
                        // one row. The final argument is the "otherwise" row.
                        MathML.Append("<mfenced open=\"{\" close=\"\" separators=\"\">");
                        MathML.Append("<mrow><mi>\u2006</mi><mtable columnalign=\"left\">");
                        // Steps by two while i < Length - 2. For example, with 5 arguments the
                        // pairs are (0,1) and (2,3), and Arguments[4] becomes the otherwise value.
                        for (int i = 0; i < Arguments.Length - 2; i += 2)
                        {
                            MathML.Append("<mtr><mtd>");
                            MathML.Append(ToMathML(Arguments[i]));
                            MathML.Append("</mtd><mtd>");
                            MathML.Append("<mi>if</mi><mi>\u2003</mi>");
                            MathML.Append(ToMathML(Arguments[i + 1]));
                            MathML.Append("</mtd></mtr>");
                        }
                        MathML.Append("<mtr><mtd>");
                        MathML.Append(ToMathML(Arguments[Arguments.Length - 1]));
                        MathML.Append("</mtd><mtd><mi>otherwise</mi></mtd></mtr>");
                        MathML.Append("</mtable></mrow>");
                        MathML.Append("</mfenced>");
                    }
                    else if (terms[position].ArgsCount == 3 && name.Equals("ltlt"))
                    {
                        // Chained inequality: the middle value is the first argument and the
                        // bounds are the second and third. So ltlt(x, 0, 1) is drawn as 0 < x < 1.
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">&lt;</mo>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mo stretchy=\"false\">&lt;</mo>");
                        MathML.Append(ToMathML(Arguments[2]));
                    }
                    else if (terms[position].ArgsCount == 3 && name.Equals("lelt"))
                    {
                        // The first two letters of the name choose the left sign and the last two
                        // choose the right, with le giving ≤; lelt(x, 0, 1) is drawn as 0 ≤ x < 1.
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">≤</mo>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mo stretchy=\"false\">&lt;</mo>");
                        MathML.Append(ToMathML(Arguments[2]));
                    }
                    else if (terms[position].ArgsCount == 3 && name.Equals("ltle"))
                    {
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">&lt;</mo>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mo stretchy=\"false\">≤</mo>");
                        MathML.Append(ToMathML(Arguments[2]));
                    }
                    else if (terms[position].ArgsCount == 3 && name.Equals("lele"))
                    {
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">≤</mo>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mo stretchy=\"false\">≤</mo>");
                        MathML.Append(ToMathML(Arguments[2]));
                    }
                    else if (terms[position].ArgsCount == 3 && name.Equals("gtgt"))
                    {
                        // The greater-than variants follow the same argument order, for example
                        // gtgt(x, 1, 0) is drawn as 1 > x > 0; ge gives ≥.
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">&gt;</mo>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mo stretchy=\"false\">&gt;</mo>");
                        MathML.Append(ToMathML(Arguments[2]));
                    }
                    else if (terms[position].ArgsCount == 3 && name.Equals("gegt"))
                    {
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">≥</mo>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mo stretchy=\"false\">&gt;</mo>");
                        MathML.Append(ToMathML(Arguments[2]));
                    }
                    else if (terms[position].ArgsCount == 3 && name.Equals("gtge"))
                    {
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">&gt;</mo>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mo stretchy=\"false\">≥</mo>");
                        MathML.Append(ToMathML(Arguments[2]));
                    }
                    else if (terms[position].ArgsCount == 3 && name.Equals("gege"))
                    {
                        MathML.Append(ToMathML(Arguments[1]));
                        MathML.Append("<mo stretchy=\"false\">≥</mo>");
                        MathML.Append(ToMathML(Arguments[0]));
                        MathML.Append("<mo stretchy=\"false\">≥</mo>");
                        MathML.Append(ToMathML(Arguments[2]));
                    }
                    else
                    {
                        // Generic call form for user functions and for known names with an
                        // unhandled argument count. The name goes through CorrectName, then the
                        // arguments are placed in parentheses.
                        MathML.Append("<mrow>");
                        MathML.Append(CorrectName(name));
                        MathML.Append("<mfenced open=\"(\" close=\")\"><mrow>");
                        for (int i = 0; i < Arguments.Length; i++)
                        {
                            if (i > 0)
                            {
                                // Arguments are separated by GlobalParams.ArgumentsSeparator
                                // inside an mi. No separator comes before the first argument.
                                MathML.Append("<mi>" + GlobalParams.ArgumentsSeparator.ToString() + "</mi>");
                            }
                            MathML.Append(ToMathML(Arguments[i]));
                        }
                        MathML.Append("</mrow></mfenced></mrow>");
                    }
                }
                else if (terms[position].Type == TermType.Group)
                {
                    // A group term is drawn as parentheses around its single argument.
                    MathML.Append("<mfenced open=\"(\" close=\")\"><mrow>");
                    MathML.Append(ToMathML(Arguments[0]));
                    MathML.Append("</mrow></mfenced>");
                }
                else if (terms[position].Type == TermType.Variable)
                {
                    // Infinity and pi are emitted as mo, so they render upright rather than as
                    // italic identifiers.
                    if (name.Length == 1 && name.Equals("∞"))
                        MathML.Append("<mo stretchy=\"false\">∞</mo>");
                    else if (name.Length == 1 && name.Equals("π"))
                        MathML.Append("<mo stretchy=\"false\">π</mo>");
                    else
                    {
                        // A lone "#", "~" or "'" is shown as an ellipsis.
                        if (name.Length == 1 && (name.Equals("#") || name.Equals("~") || name.Equals("'")))
                            MathML.Append("<mo stretchy=\"false\">…</mo>");
                        else if (name.Length > 1 && name.StartsWith("'"))
                        {
                            // An apostrophe prefix marks a name drawn upright. The apostrophe is
                            // removed, the rest goes through CorrectName, and a 0.1em space
                            // separates it from what precedes it.
                            MathML.Append("<mstyle mathvariant=\"normal\">");
                            MathML.AppendFormat("<mrow><mspace width=\"0.1em\"/>{0}</mrow>", CorrectName(name.Substring(1)));
                            MathML.Append("</mstyle>");
                        }
                        else if (name.Length > 1 && name.StartsWith("~"))
                        {
                            // A tilde prefix marks a name drawn in bold; the tilde is removed and
                            // the rest goes through CorrectName.
                            MathML.Append("<mstyle mathvariant=\"bold\">");
                            MathML.Append("<mrow>" + CorrectName(name.Substring(1)) + "</mrow>");
                            MathML.Append("</mstyle>");
                        }
                        else if (name.Length > 1 && name.StartsWith("\"") && name.EndsWith("\""))
                        {
                            // Quoted string shown in red. The outer quotes are removed, inner
                            // double quotes become two apostrophes, and the text is HTML-encoded
                            // so characters such as < or & do not break the markup. The quote
                            // marks are then added back as mo elements.
                            MathML.Append("<mstyle color=\"red\"><mrow><mtext><mo>\"</mo>");
                            MathML.Append(HttpUtility.HtmlEncode(name.Substring(1, name.Length - 2).Replace("\"", "''")));
                            MathML.Append("<mo>\"</mo></mtext></mrow></mstyle>");
                        }
                        else if (Regex.IsMatch(name, @"[^\d\" + GlobalParams.DecimalSymbol.ToString() + "]"))
                            MathML.Append(CorrectName(name));
                        else
                            MathML.AppendFormat("<mn>{0}</mn>", name);
                    }
                }
                // Skips the terms that formed this term's arguments. Together with the loop's own
                // decrement, the position drops by TermArgs + 1 and lands on the next term at this
                // level.
                position -= TermArgs;
            }
            // The concatenated markup of every term handled at this level.
            return MathML.ToString();
        }

        /// <summary>
        /// Build MathML identyfing tag.
        /// </summary>
        /// <param name="name">Variable name.</param>
        /// <returns>MathML markup.</returns>
        private static string CorrectName(string name)
        {
            // Names that start with a quote, a digit or the decimal symbol are returned unchanged
            // as raw text. An empty name throws IndexOutOfRangeException at name[0].
            if (name[0] != '"' && !char.IsDigit(name[0]) && name[0] != GlobalParams.DecimalSymbol)
            {
                // Only the first decimal symbol splits the name, so everything after it, including
                // further decimal symbols, becomes the subscript. With "." as the symbol, "x.max"
                // becomes x with subscript max, and "alpha" becomes <mi>alpha</mi>.
                int pos = name.IndexOf(GlobalParams.DecimalSymbol);
                if (pos != -1)
                    name = string.Format(
                        "<msub><mi>{0}</mi><mrow><mi>{1}</mi></mrow></msub>",
                        name.Substring(0, pos),
                        name.Substring(pos + 1));
                else
                    name = string.Format("<mi>{0}</mi>", name);
            }
            // Either the wrapped identifier or, for the excluded first characters, the original
            // text.
            return name;
        }

        /// <summary>
        /// Build self definition formula in table.
        /// </summary>
        /// <param name="leftSide">Left term in formula.</param>
        /// <param name="rightSide">Right term in formula.</param>
        /// <param name="operatorSymbol">Operator of formula.</param>
        /// <returns>MathML markup.</returns>
        private static string BuildDoubleSideLine(Term[] leftSide, Term[] rightSide, string operatorSymbol)
        {
            // Builds a right-aligned table whose first row holds the left side and the operator,
            // followed by empty rows. The right side's Line block is then written after the table.
            StringBuilder MathML = new StringBuilder();
            MathML.Append("<mtable columnalign=\"right\">");
            MathML.Append("<mtr><mtd><mrow>");
            MathML.Append(ToMathML(leftSide));
            MathML.AppendFormat("<mrow><mo stretchy=\"false\">{0}</mo></mrow>", operatorSymbol);
            MathML.Append("</mrow></mtd></mtr>");
            // Receives Split's consumed-term count; the value is not read afterward.
            int Row = 0;
            // Splits the right side at its last term, the Line block, only to learn how many
            // arguments it has.
            Term[][] Args = Expression.Split(rightSide, rightSide.Length - 1, ref Row);
            // Adds Args.Length - 3 empty rows, so the table has Args.Length - 2 rows, the same
            // number the Line branch draws. For example, a Line block with 3 content rows gives 5
            // arguments, 2 padding rows and 3 rows in all. With fewer than 4 arguments no padding
            // is added.
            for (int i = 1; i < Args.Length - 2; i++)
                MathML.Append("<mtr><mtd></mtd></mtr>");
            MathML.Append("</mtable>");
            // The right side is rendered through the normal path, which reaches the Functions.Line
            // branch for its last term.
            MathML.Append(ToMathML(rightSide));
            return MathML.ToString();
        }
    }
}
