/*
 * Holds a number as a double mantissa times a long power of ten, so values far past the double
 * range still add, multiply, compare and print. Parsing, the implicit conversions and every
 * arithmetic result go through Set, which brings the mantissa back into [1,10) and clears NaN or
 * infinity to zero. Display gives truncated text with K, M, B, T and then letter suffixes per
 * power of 1000. ToString gives full digits that the string constructor reads back.
 */
using System;
using System.Globalization;
using System.Text;

namespace AFramework
{
    // Big number for an idle game: value = Mantissa * 10^Exponent, |Mantissa| in [1,10) or 0.
    [Serializable]
    public class BigInteger
    {
        /// <summary>
        /// Set keeps this at zero or with magnitude in [1,10); code that writes it directly must
        /// keep that, or Compare and Display go wrong.
        /// </summary>
        public double Mantissa;
        public long Exponent;

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Indexed by tier (Exponent / 3), so entries 0 to 4 cover units up to trillions.
        /// </summary>
        static readonly string[] Suffixes = { "", "K", "M", "B", "T" };

        public BigInteger()
        {
        }

        public BigInteger(BigInteger other)
        {
            Mantissa = other.Mantissa;
            Exponent = other.Exponent;
        }

        // Accepts "1500", "2.5", "-3", "1e30", "1.5E+40" (digits and exponent may exceed the double range).
        public BigInteger(string s)
        {
            s = s.Trim();
            long exp = 0;
            int e = s.IndexOfAny(new[] { 'e', 'E' });
            if (e >= 0)
            {
                exp = long.Parse(s.Substring(e + 1), NumberStyles.AllowLeadingSign, Inv);
                s = s.Substring(0, e);
            }
            string sign = s.StartsWith("-") ? "-" : "";
            s = s.TrimStart('-', '+');
            int dot = s.IndexOf('.');
            string digits = dot < 0 ? s : s.Remove(dot, 1);
            int intLen = dot < 0 ? digits.Length : dot;
            // Leading zeros of the joined digits; with intLen they fix the exponent. Example
            // "0012.50e3": digits "001250", intLen 4, zeros 2, giving "1.2500" and exponent
            // 3+4-2-1 = 4, which is 12500.
            int zeros = digits.Length - digits.TrimStart('0').Length;
            digits = digits.Substring(zeros);
            // All-zero input such as "0.00" leaves the object at zero.
            if (digits.Length == 0) return;
            // Re-read as d.ddd so ToString() output gives back exactly the same mantissa.
            string m = sign + digits.Substring(0, 1) + "." + digits.Substring(1) + "0";
            Set(double.Parse(m, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, Inv), exp + intLen - zeros - 1);
        }

        BigInteger(double m, long e)
        {
            Set(m, e);
        }

        static double Pow10(int k)
        {
            double r = 1;
            // Called only with k up to 22 here, by Scale, the addition's limit of 17 and at most 2
            // decimals.
            for (int i = 0; i < Math.Abs(k); i++) r *= 10;   // exact up to 1e22
            return r;
        }

        static double Scale(double m, int k)
        {
            // Splits large shifts into 1e22 steps so each factor stays exact.
            while (k > 22) { m *= 1e22; k -= 22; }
            while (k < -22) { m /= 1e22; k += 22; }
            return k >= 0 ? m * Pow10(k) : m / Pow10(-k);
        }

        void Set(double m, long e)
        {
            if (m == 0 || double.IsNaN(m) || double.IsInfinity(m))
            {
                Mantissa = 0;
                Exponent = 0;
                return;
            }
            double abs = Math.Abs(m);
            // Log10 can land one off near powers of ten, so the two checks below move the mantissa
            // back into [1,10).
            int k = abs >= 1 && abs < 10 ? 0 : (int)Math.Floor(Math.Log10(abs));
            m = Scale(m, -k);
            e += k;
            if (Math.Abs(m) >= 10) { m /= 10; e++; }
            else if (Math.Abs(m) < 1) { m *= 10; e--; }
            // Snap to 15 significant digits when within a few ulps, so 2^10 stays 1024 and not 1024.0000000000002.
            double r = Math.Round(m * 1e14) / 1e14;
            // Snapping can round 9.99999999999999x up to 10, so the next line normalises again.
            if (Math.Abs(r - m) < Math.Abs(m) * 5e-16) m = r;
            if (Math.Abs(m) >= 10) { m /= 10; e++; }
            Mantissa = m;
            Exponent = e;
        }

        public static implicit operator BigInteger(int v) { return new BigInteger(v, 0); }
        public static implicit operator BigInteger(long v) { return new BigInteger(v, 0); }
        public static implicit operator BigInteger(double v) { return new BigInteger(v, 0); }
        // Via the shortest float string, so 1.1f becomes 1.1 and not 1.10000002384...
        public static implicit operator BigInteger(float v)
        {
            return new BigInteger(double.Parse(v.ToString("R", Inv), NumberStyles.Float, Inv), 0);
        }

        public static BigInteger operator +(BigInteger a, BigInteger b)
        {
            // A zero operand returns a copy of the other, so callers never share an instance.
            if (b.Mantissa == 0) return new BigInteger(a);
            if (a.Mantissa == 0) return new BigInteger(b);
            if (a.Exponent < b.Exponent) { BigInteger t = a; a = b; b = t; }
            long d = a.Exponent - b.Exponent;
            // With the exponents more than 17 apart the smaller value is below double precision
            // and is dropped.
            if (d > 17) return new BigInteger(a);
            // Lines the larger value up at the smaller exponent: 9.5e3 + 7e2 gives big 95, sum 102
            // at exponent 2, stored as 1.02e4.
            double big = a.Mantissa * Pow10((int)d);
            double m = big + b.Mantissa;
            if (Math.Abs(m) < Math.Abs(big) * 1e-15) return new BigInteger();   // cancellation noise -> 0
            return new BigInteger(m, b.Exponent);
        }

        public static BigInteger operator -(BigInteger a)
        {
            BigInteger r = new BigInteger(a);
            // The magnitude is unchanged, so no renormalising is needed.
            r.Mantissa = -r.Mantissa;
            return r;
        }

        public static BigInteger operator -(BigInteger a, BigInteger b) { return a + (-b); }

        public static BigInteger operator *(BigInteger a, BigInteger b)
        {
            // The product of two mantissas lies in [1,100); Set moves it back into [1,10).
            return new BigInteger(a.Mantissa * b.Mantissa, a.Exponent + b.Exponent);
        }

        // Division by zero returns zero (no exception).
        public static BigInteger operator /(BigInteger a, BigInteger b)
        {
            if (b.Mantissa == 0) return new BigInteger();
            return new BigInteger(a.Mantissa / b.Mantissa, a.Exponent - b.Exponent);
        }

        static int Compare(BigInteger a, BigInteger b)
        {
            int sa = Math.Sign(a.Mantissa), sb = Math.Sign(b.Mantissa);
            // Different signs, or a zero first operand, are settled by sign alone.
            if (sa != sb || sa == 0) return sa.CompareTo(sb);
            // For negative values a larger exponent means a smaller number, hence the result times
            // the sign.
            if (a.Exponent != b.Exponent) return a.Exponent > b.Exponent ? sa : -sa;
            // Same sign and exponent: the raw mantissas compare correctly for negatives too.
            return a.Mantissa.CompareTo(b.Mantissa);
        }

        public static bool operator <(BigInteger a, BigInteger b) { return Compare(a, b) < 0; }
        public static bool operator <=(BigInteger a, BigInteger b) { return Compare(a, b) <= 0; }
        public static bool operator >(BigInteger a, BigInteger b) { return Compare(a, b) > 0; }
        public static bool operator >=(BigInteger a, BigInteger b) { return Compare(a, b) >= 0; }

        public static BigInteger Pow(BigInteger value, int power)
        {
            // A negative power is one divided by the positive power.
            if (power < 0) return new BigInteger(1, 0) / Pow(value, -power);
            BigInteger result = new BigInteger(1, 0);
            BigInteger b = new BigInteger(value);
            while (power > 0)
            {
                // Square-and-multiply: power 5 (binary 101) multiplies value and value^4, with two
                // squarings.
                if ((power & 1) == 1) result = result * b;
                power >>= 1;
                if (power > 0) b = b * b;
            }
            return result;
        }

        public float ToFloat()
        {
            // Values far outside float range short-circuit; between 1e38 and 1e60 the float cast
            // itself gives infinity.
            if (Mantissa == 0 || Exponent < -60) return 0f;
            if (Exponent > 60) return Mantissa > 0 ? float.PositiveInfinity : float.NegativeInfinity;
            return (float)Scale(Mantissa, (int)Exponent);
        }

        public string ToDisplayString(bool wholeNumber = false)
        {
            return Display(wholeNumber ? 0 : 2, 2);
        }

        public string ToShortDisplayString()
        {
            return Display(1, 1);
        }

        // Truncates to 'decimals' places; below 1000 uses smallDecimals, from 1000 on value/1000^k + suffix.
        string Display(int smallDecimals, int decimals)
        {
            if (Mantissa == 0) return "0";
            string sign = Mantissa < 0 ? "-" : "";
            double m = Math.Abs(Mantissa);
            // Below 1000 the value prints unscaled with smallDecimals; exponents below -30 are
            // clamped before scaling.
            if (Exponent < 3)
                return sign + Truncate(Scale(m, (int)Math.Max(Exponent, -30)), smallDecimals);
            long tier = Exponent / 3;
            // Example 1.234567e7: tier 2, one extra digit, 12.34567 truncated to "12.34", giving
            // "12.34M".
            return sign + Truncate(Scale(m, (int)(Exponent % 3)), decimals) + Suffix(tier);
        }

        static string Truncate(double v, int decimals)
        {
            double p = Pow10(decimals);
            // The 1e-7 nudge stops a value such as 1.23 stored as 1.2299999 from truncating to
            // 1.22.
            double t = Math.Floor(v * p + 1e-7) / p;
            string r = t.ToString("F" + decimals, Inv);
            // Trailing zeros and a bare point are removed, so 1.50 becomes "1.5" and 2.00 becomes
            // "2".
            if (r.Contains(".")) r = r.TrimEnd('0').TrimEnd('.');
            return r;
        }

        static string Suffix(long tier)
        {
            if (tier < Suffixes.Length) return Suffixes[tier];
            // Past T, tiers map to two or more letters: tier 5 gives "aa", tier 6 "ab", tier 31
            // "ba".
            long i = tier - Suffixes.Length;
            StringBuilder sb = new StringBuilder();
            sb.Insert(0, (char)('a' + i % 26));
            i /= 26;
            do
            {
                sb.Insert(0, (char)('a' + i % 26));
                i = i / 26 - 1;
            } while (i >= 0);
            return sb.ToString();
        }

        public override string ToString()
        {
            if (Mantissa == 0) return "0";
            string m = Mantissa.ToString("R", Inv);
            // Outside exponents -6 to 15 the result is the round-trip mantissa with an explicit
            // signed exponent.
            if (Exponent < -6 || Exponent > 15)
                return m + "E" + (Exponent < 0 ? "-" : "+") + Math.Abs(Exponent).ToString(Inv);
            string sign = Mantissa < 0 ? "-" : "";
            string digits = m.TrimStart('-').Replace(".", "");
            int point = (int)Exponent + 1;
            // Exponent -2 with digits "125" gives point -1 and "0.0125".
            if (point <= 0) return sign + "0." + new string('0', -point) + digits;
            if (point >= digits.Length) return sign + digits + new string('0', point - digits.Length);
            return sign + digits.Substring(0, point) + "." + digits.Substring(point);
        }
    }
}
