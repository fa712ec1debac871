/*
 * Holds a validated 13-digit ISBN. It can be parsed directly, built from an ISBN10 by adding the
 * 978 prefix and a new check digit, or turned back into an ISBN10 when the prefix is 978.
 * TryParseAny accepts either form and always yields an ISBN13. Equality compares the stored string
 * and holds only between objects of exactly the same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    public class ISBN13
    {
        public readonly string Value;

        private ISBN13(string value) =>
            Value = value;

        public ISBN13(ISBN10 isbn10) =>
            Value = Convert10To13(isbn10);

        public override string ToString() => $"ISBN13({Value})";

        public override bool Equals(object obj)
        {
            if (obj is ISBN13 other && GetType() == obj.GetType())
            {
                if (Value.Equals(other.Value)) return true;
            }
            return false;
        }

        public override int GetHashCode() => Value.GetHashCode();

        public static bool operator ==(ISBN13 self, ISBN13 other)
        {
            if (ReferenceEquals(self, other)) return true;
            if (self is null || other is null) return false;
            return self.Equals(other);
        }

        public static bool operator !=(ISBN13 self, ISBN13 other) => !(self == other);

        public static ISBN13 Parse(string str) => TryParse(str, out var result) ? result : throw new ArgumentException($"string '{str}' is not an ISBN13");

        public static ISBN13 ParseAny(string str) => TryParseAny(str, out var result) ? result : throw new ArgumentException($"string '{str}' is not an ISBN10 or an ISBN13");

        public static bool TryParseAny(string str, out ISBN13 result)
        {
            // The two formats have different lengths, so at most one of the two parses can
            // succeed.
            if (ISBN10.TryParse(str, out var isbn10))
            {
                result = new ISBN13(isbn10);
                return true;
            }

            return TryParse(str, out result);
        }

        public static bool TryParse(string str, out ISBN13 result)
        {
            var current = str;

            // The string must be 13 characters, start with a listed prefix and contain only digits
            // before the checksum is tested.
            if (current != null
             &&  current.Length == 13
             && Isbn13Prefixes.Any(it => current.StartsWith(it))
             && current.ToCharArray().All(char.IsDigit))
             {
                var digits = current.ToCharArray().Select(it => it - '0').ToArray();

                // Digits at odd indexes weigh 3 and digits at even indexes weigh 1. Example:
                // 9780306406157 gives 9+8+3+6+0+1 = 27, plus 3×(7+0+0+4+6+5) = 66, for a sum of
                // 93.
                var sum = 3 * (digits[1] + digits[3] + digits[5] + digits[7] + digits[9] + digits[11])
                        + digits[0] + digits[2] + digits[4] + digits[6] + digits[8] + digits[10];

                // The outer %10 turns 10 into 0 when the sum is a multiple of 10. For the sum of
                // 93, (10−3)%10 = 7, which matches the last digit.
                if (digits[12] == (10 - sum % 10) % 10)
                {
                    result = new ISBN13(current);
                    return true;
                }
             }

             result = null;
             return false;
        }

        private static readonly IReadOnlyList<string> Isbn13Prefixes = ["978", "979", "290"];

        private static string Convert10To13(ISBN10 isbn10)
        {
            // Drops the old mod-11 check character; the 978 prefix plus nine digits gives 12
            // digits, weighted 1 and 3 in turn.
            string value = "978" + isbn10.Value[..9];
            int sum = 0;
            for (int i = 0; i < 12; ++i)
            {
                int charValue = value[i] - '0';
                if (i % 2 == 0) sum += charValue;
                else sum += charValue * 3;
            }

            // Example: 0306406152 becomes 978030640615, whose check digit 7 gives 9780306406157.
            int checksum = (10 - sum % 10) % 10;

            value += checksum.ToString();
            return value;
        }

        public ISBN10 ToIsbn10()
        {
            // Only numbers with the 978 prefix have an ISBN-10 form; all others return null.
            if (Value.StartsWith("978"))
            {
                string value = Value.Substring(3, 9);

                int sum = 0;
                for (int i = 0; i < 9; ++i)
                {
                    char chr = value[i];

                    sum += (chr - '0') * (10 - i);
                }

                // Picks the check value that makes the full weighted sum divisible by 11, with 10
                // written as X. Example: 9780306406157 gives 030640615 with sum 130; 130%11 = 9
                // and (11−9)%11 = 2, so the result is 0306406152.
                int checksum = (11 - sum % 11) % 11;
                if (checksum == 10)
                    return ISBN10.Parse(value + 'X');
                else
                    return ISBN10.Parse(value + checksum.ToString());
            }

            return null;
        }
    }
}
