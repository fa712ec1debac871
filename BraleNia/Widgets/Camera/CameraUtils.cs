/*
 * Finds ISBNs in a frame's detector output. Barcode values are checked whole by the checksum test.
 * Recognized text is split into chunks of digit-like characters, and each chunk is scanned with
 * sliding 13- and 10-character windows. Results are produced lazily in a fixed order: barcodes,
 * then ISBN-13 from text, then ISBN-10 from text. Duplicates are not removed, and the text
 * sequence is enumerated once per text pass.
 */
using System.Collections.Generic;
using System.Linq;

namespace Widgets.Camera;

public static class CameraUtils
{
    /// <summary>
    /// Only 13-digit values starting with one of these prefixes are tested as ISBN-13; any other
    /// 13-digit value fails.
    /// </summary>
    private static readonly string[] Isbn13Prefixes = { "978", "979", "290" };

    private static bool IsISBN(this string? value)
    {
        if (value == null)
            return false;
        // A 10-character value needs nine digits followed by a digit or X (either case, counted as
        // 10). The weighted sum of digit times (10 - position) must divide by 11; for example,
        // 0306406152 gives 132, which is 12 × 11.
        if (value.Length == 10) //ISBN 10
            if (value.ToCharArray()[..9].All(it => char.IsDigit(it)) == false)
                return false;
            else {
                var sum = 0;
                var upper = value.ToUpper(); 
                for (var i = 0; i < 10; i++)
                    if (upper[i] == 'X')
                        sum += 10 * (10 - i);
                    else if (char.IsDigit(upper[i]))
                        sum += (upper[i] - '0') * (10 - i);
                    else
                        return false;
                return sum % 11 == 0; //must be % 11
            }
        else if (value.Length == 13 && Isbn13Prefixes.Any(it => value.StartsWith(it))) //ISBN 13
            if (value.ToCharArray().All(it => char.IsDigit(it)) == false)
                return false;
            else {
                // Example: 9780306406157 gives 3 × (7+0+0+4+6+5) + (9+8+3+6+0+1) = 93, so the
                // check digit must be (10 - 3) % 10 = 7.
                int[] digits = value.ToCharArray().Select(it => it - '0').ToArray();
                var sum = 3 * (digits[1] + digits[3] + digits[5] + digits[7] + digits[9] + digits[11]) + digits[0] + digits[2] + digits[4] + digits[6] + digits[8] + digits[10];
                return digits[12] == (10 - sum % 10) % 10; //must be % 10
            }
        return false;
    }

    /// <summary>
    /// Concatenates each item's string form with no separator; a null item contributes nothing.
    /// </summary>
    public static string JoinStrings<T>(this IEnumerable<T> items) => string.Join(string.Empty, items.Select(it => it + string.Empty).ToArray());

    private static bool TryExtractIsbn13(this string? text, out string? isbn)
    {
        text ??= "";
        // All non-digits are dropped first, so an X in the chunk is ignored and separated digit
        // groups join into one run. The first valid 13-digit window wins, and a run shorter than
        // 13 tests nothing.
        var digits = string.Join("", text.ToCharArray().Where(it => char.IsDigit(it)));
        for (var i = 0; i <= digits.Length - 13; i++)
        {
            var candidate = string.Join("", digits.ToCharArray().Skip(i).Take(13));
            if (IsISBN(candidate))
            {
                isbn = candidate;
                return true;
            }
        }
        isbn = null;
        return false;
    }

    private static bool TryExtractIsbn10(this string? text, out string? isbn)
    {
        text ??= "";
        // Keeps digits and x/X; because IsISBN needs nine leading digits, an X only passes as the
        // last character of a window.
        var chars = string.Join("", text.ToCharArray().Where(it => char.IsDigit(it) || it == 'x' || it == 'X'));
        for (var i = 0; i <= chars.Length - 10; i++)
        {
            var candidate = string.Join("", chars.ToCharArray().Skip(i).Take(10));
            if (IsISBN(candidate))
            {
                isbn = candidate;
                return true;
            }
        }
        isbn = null;
        return false;
    }

    /* Split by \n .. and each char by digit or X  */
    public static IEnumerable<string> EnumerateChunks(IEnumerable<string> texts)
    {
        var chars = new List<char>();
        foreach (var text in texts)
        {
            var lines = text.Split('\n');
            foreach (var line in lines)
            {
                chars.Clear();
                int breakCount = 0;
                foreach (var ch in line)
                {
                    char mapped;
                    switch (ch)
                    {
                        case 'O':
                            mapped = '0';
                            break;
                        case 'I':
                        case 'l':
                            mapped = '1';
                            break;
                        case 'b':
                            mapped = '6';
                            break;
                        default:
                            mapped = ch;
                            break;
                    }
                    if (char.IsDigit(mapped) || mapped == 'x' || mapped == 'X')
                    {
                        // Up to three separators such as hyphens or spaces are skipped without
                        // splitting, so "978-0-306" stays one chunk, "9780306".
                        if (breakCount > 3 && chars.Count > 0)
                        {
                            yield return string.Join("", chars);
                            chars.Clear();
                        }
                        chars.Add(mapped);
                        breakCount = 0;
                    }
                    else
                        breakCount++; //counting consecutive invalid characters    
                }
                // Flushes the line's last chunk; a line with no valid characters yields nothing.
                if (chars.Count > 0)
                    yield return string.Join("", chars);
            }
        }
    }

    public static IEnumerable<string> GetIsbnList(this FrameResult? frame)
    {
        // A null frame or null detector result yields an empty sequence.
        var detectorResult = frame?.DetectorResult;
        return detectorResult == null ? Enumerable.Empty<string>() : GetIsbnList(detectorResult.Barcodes.Select(it => it.Value), detectorResult.TextBlocks.Select(it => it.Text));
    }

    public static IEnumerable<string> GetIsbnList(IEnumerable<string> barcodes, IEnumerable<string> texts)
    {
        // Barcode values must pass the full check exactly as they stand, with no cleanup or
        // character mapping.
        foreach (var barcode in barcodes)
            if (IsISBN(barcode))
                yield return barcode;

        // At most one ISBN-13 per chunk is yielded, the first valid window found.
        foreach (var text in EnumerateChunks(texts))
            if (TryExtractIsbn13(text, out var isbn13))
                yield return isbn13!;

        foreach (var text in EnumerateChunks(texts))
            if (TryExtractIsbn10(text, out var isbn10))
                if (isbn10 != "1111111111") /* false positive */
                    yield return isbn10!;
    }
}
