/*
 * Holds a validated ISBN-10 string. TryParse checks the format and the mod-11 checksum, and Parse
 * throws ArgumentException when TryParse fails. Equality compares the stored string and holds only
 * between objects of exactly the same type.
 */
using System;

namespace Utils
{
    public sealed class ISBN10
    {
        public readonly string Value;

        private ISBN10(string value) =>
            Value = value;

        public override string ToString() => $"ISBN10({Value})";

        public override bool Equals(object obj)
        {
            if (obj is ISBN10 other && GetType() == obj.GetType())
            {
                if (Value.Equals(other.Value)) return true;
            }
            return false;
        }

        public override int GetHashCode() => Value.GetHashCode();

        public static bool operator ==(ISBN10 self, ISBN10 other)
        {
            if (ReferenceEquals(self, other)) return true;
            if (self is null || other is null) return false;
            return self.Equals(other);
        }

        public static bool operator !=(ISBN10 self, ISBN10 other) => !(self == other);

        public static ISBN10 Parse(string str) => TryParse(str, out var result) ? result : throw new ArgumentException($"string '{str}' is not an ISBN10");

        public static bool TryParse(string str, out ISBN10 result)
        {
            // Only bare 10-character strings can pass, so hyphens or spaces fail the length or
            // digit check.
            if (str?.Length == 10)
            {
                var current = str;

                int sum = 0;
                for (var i = 0; i < 9; ++i)
                {
                    char chr = current[i];
                    if (chr is (< '0') or > '9')
                    {
                        result = null;
                        return false;
                    }
                    // The first nine digits carry weights 10 down to 2, and the last character
                    // weighs 1.
                    sum += (chr - '0') * (10 - i);
                }
                char last = current[9];
                if (last is 'X') sum += 10;
                else if (last is 'x') { current = current.ToUpperInvariant(); sum += 10; }
                else if (last is >= '0' and <= '9') sum += last - '0';
                else
                {
                    result = null;
                    return false;
                }

                // Example: "0306406152" gives 0+27+0+42+24+0+24+3+10 = 130, plus 2 = 132 = 12×11,
                // so it is valid.
                if (sum % 11 == 0)
                {
                    result = new ISBN10(current);
                    return true;
                }
            }
            result = null;
            return false;
        }
    }
}
