// Stand-in for B83's ExpressionParser (BigInteger variant), a Unity asset-store script the game
// does not ship. Written from the game's callers; computes in AFramework.BigInteger and is
// compiled with the game from stubs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using AFramework;

namespace B83.ExpressionParserBigInteger
{
    public class Expression
    {
        readonly Func<BigInteger> mEval;

        public Expression(Func<BigInteger> eval)
        {
            mEval = eval;
        }

        public BigInteger Value
        {
            get { return mEval(); }
        }
    }

    public class ExpressionParser
    {
        readonly Dictionary<string, Func<BigInteger>> mConsts = new Dictionary<string, Func<BigInteger>>();
        string mText;
        int mPos;

        public void AddConst(string name, Func<BigInteger> value)
        {
            mConsts[name] = value;
        }

        // Grammar: sum := product (('+'|'-') product)*; product := unary (('*'|'/') unary)*;
        // unary := ('-'|'+') unary | power; power := primary ('^' unary)?; primary := number | name | '(' sum ')'
        public Expression EvaluateExpression(string text)
        {
            mText = text ?? "";
            mPos = 0;
            Func<BigInteger> f = ParseSum();
            SkipSpaces();
            if (mPos < mText.Length) throw Error("unexpected '" + mText[mPos] + "'");
            return new Expression(f);
        }

        Exception Error(string what)
        {
            return new FormatException("ExpressionParser: " + what + " at position " + mPos + " in \"" + mText + "\"");
        }

        void SkipSpaces()
        {
            while (mPos < mText.Length && char.IsWhiteSpace(mText[mPos])) mPos++;
        }

        bool Accept(char c)
        {
            SkipSpaces();
            if (mPos < mText.Length && mText[mPos] == c) { mPos++; return true; }
            return false;
        }

        Func<BigInteger> ParseSum()
        {
            Func<BigInteger> left = ParseProduct();
            while (true)
            {
                Func<BigInteger> l = left;
                if (Accept('+')) { Func<BigInteger> r = ParseProduct(); left = () => l() + r(); }
                else if (Accept('-')) { Func<BigInteger> r = ParseProduct(); left = () => l() - r(); }
                else return left;
            }
        }

        Func<BigInteger> ParseProduct()
        {
            Func<BigInteger> left = ParseUnary();
            while (true)
            {
                Func<BigInteger> l = left;
                if (Accept('*')) { Func<BigInteger> r = ParseUnary(); left = () => l() * r(); }
                else if (Accept('/')) { Func<BigInteger> r = ParseUnary(); left = () => l() / r(); }
                else return left;
            }
        }

        Func<BigInteger> ParseUnary()
        {
            if (Accept('-')) { Func<BigInteger> v = ParseUnary(); return () => -v(); }
            if (Accept('+')) return ParseUnary();
            Func<BigInteger> b = ParsePrimary();
            if (!Accept('^')) return b;
            Func<BigInteger> p = ParseUnary();   // right-associative
            return () => Power(b(), p());
        }

        Func<BigInteger> ParsePrimary()
        {
            SkipSpaces();
            if (mPos >= mText.Length) throw Error("unexpected end of expression");
            char c = mText[mPos];
            int start = mPos;
            if (Accept('('))
            {
                Func<BigInteger> inner = ParseSum();
                if (!Accept(')')) throw Error("missing ')'");
                return inner;
            }
            if (char.IsDigit(c) || c == '.')
            {
                while (mPos < mText.Length && (char.IsDigit(mText[mPos]) || mText[mPos] == '.')) mPos++;
                string s = mText.Substring(start, mPos - start);
                double d;
                if (!double.TryParse(s, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                    throw Error("bad number '" + s + "'");
                BigInteger n = new BigInteger(s);
                return () => new BigInteger(n);
            }
            if (char.IsLetter(c) || c == '_')
            {
                while (mPos < mText.Length && (char.IsLetterOrDigit(mText[mPos]) || mText[mPos] == '_')) mPos++;
                string name = mText.Substring(start, mPos - start);
                Func<BigInteger> v;
                if (!mConsts.TryGetValue(name, out v)) throw Error("unknown name '" + name + "'");
                return v;
            }
            throw Error("unexpected '" + c + "'");
        }

        // Integer exponents use BigInteger.Pow; others go through log10 of mantissa/exponent.
        static BigInteger Power(BigInteger b, BigInteger p)
        {
            double pd = p.Exponent > 308 ? double.PositiveInfinity : p.Mantissa * Math.Pow(10, p.Exponent);
            if (pd == Math.Floor(pd) && Math.Abs(pd) <= int.MaxValue) return BigInteger.Pow(b, (int)pd);
            if (b.Mantissa == 0) return new BigInteger();
            if (b.Mantissa < 0) throw new ArgumentException("ExpressionParser: negative base with non-integer exponent");
            double log = pd * (Math.Log10(b.Mantissa) + b.Exponent);
            if (double.IsNaN(log) || Math.Abs(log) > 9e18) throw new OverflowException("ExpressionParser: power result out of range");
            long e = (long)Math.Floor(log);
            BigInteger r = Math.Pow(10, log - e);
            r.Exponent += e;
            return r;
        }
    }
}
