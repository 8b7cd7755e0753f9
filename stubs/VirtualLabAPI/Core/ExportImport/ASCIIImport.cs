// Stand-in for the host API's text import (VirtualLabAPI.Core.ExportImport.ASCIIImport): parses a
// table of real or complex numbers from a text file and lists the layouts it can be read as.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.ExportImport
{
    /// <summary>Import of numerical tables from text files.</summary>
    public static class ASCIIImport
    {
        /// <summary>
        /// Reads a table of numbers. Rows are the text lines (rowsToImport: 0-based first and last line, both
        /// included; null for all), after skipping numberOfCharactersToSkip characters and cutting off comments.
        /// Empty lines are skipped. A blank or tab column separator also takes runs of blanks and tabs as one; the
        /// separator '\0' separates automatically at runs of blanks, tabs and semicolons; a separator ending a line is ignored.
        /// Complex values are written as a+bi (or a+bj). The result is indexed [text column, text row];
        /// DataPart2 holds the imaginary parts (null for real values).
        /// possibleCombinations lists the layouts the table can be read as: (2D, gridded, coordinates coded in
        /// data, in columns, number of subsets); entries that do not apply to a layout are null.
        /// </summary>
        public static (double[,] DataPart1, double[,] DataPart2)? ReadDataStructure(string fileName, bool expectComplexValues,
            (int, int)? rowsToImport, int numberOfCharactersToSkip, string commentIndicator, char columnSeparator,
            string decimalSeparator, string groupSeparator, (int, int)? columnsToImport, Encoding encoding,
            out int numberOfColumns, out int numberOfRows, out List<(bool, bool?, bool?, bool?, int)> possibleCombinations,
            out List<string> comments, out List<int> importedLines)
        {
            string[] lines = File.ReadAllLines(fileName, encoding ?? Encoding.UTF8);
            comments = new List<string>();
            importedLines = new List<int>();
            var table = new List<Complex[]>();
            int first = rowsToImport?.Item1 ?? 0, last = Math.Min(rowsToImport?.Item2 ?? lines.Length - 1, lines.Length - 1);
            for (int iLine = first; iLine <= last; iLine++)
            {
                string line = lines[iLine];
                line = line.Length > numberOfCharactersToSkip ? line.Substring(numberOfCharactersToSkip) : "";
                int iComment = string.IsNullOrEmpty(commentIndicator) ? -1 : line.IndexOf(commentIndicator, StringComparison.Ordinal);
                if (iComment >= 0)
                {
                    comments.Add(line.Substring(iComment + commentIndicator.Length).Trim());
                    line = line.Substring(0, iComment);
                }
                if (line.Trim().Length == 0)
                    continue;
                string[] tokens = char.IsWhiteSpace(columnSeparator) || columnSeparator == '\0'
                    ? line.Split(columnSeparator == '\0' ? new[] { ' ', '\t', ';' } : new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    : line.Trim().TrimEnd(columnSeparator).Split(columnSeparator).Select(t => t.Trim()).ToArray();
                if (columnsToImport != null)
                    tokens = tokens.Skip(columnsToImport.Value.Item1).Take(columnsToImport.Value.Item2 - columnsToImport.Value.Item1 + 1).ToArray();
                Complex[] row = tokens.Select(t => ParseValue(t, decimalSeparator, groupSeparator, iLine + 1)).ToArray();
                if (table.Count > 0 && row.Length != table[0].Length)
                    throw new FormatException("Line " + (iLine + 1) + " has " + row.Length + " values, expected " + table[0].Length + ".");
                if (!expectComplexValues && row.Any(v => v.Im != 0))
                    throw new FormatException("Line " + (iLine + 1) + " holds complex values, real values expected.");
                table.Add(row);
                importedLines.Add(iLine + 1);
            }
            numberOfRows = table.Count;
            numberOfColumns = numberOfRows == 0 ? 0 : table[0].Length;
            possibleCombinations = Layouts(table, numberOfColumns, numberOfRows);
            if (numberOfRows == 0 || numberOfColumns == 0)
                return null;
            var re = new double[numberOfColumns, numberOfRows];
            var im = expectComplexValues ? new double[numberOfColumns, numberOfRows] : null;
            for (int r = 0; r < numberOfRows; r++)
                for (int c = 0; c < numberOfColumns; c++)
                {
                    re[c, r] = table[r][c].Re;
                    if (im != null) im[c, r] = table[r][c].Im;
                }
            return (re, im);
        }

        /// <summary>
        /// Layouts of a table with C columns and R rows: 2D equidistant (always); 2D with x coordinates in the
        /// first row and y coordinates in the first column (C, R ≥ 3, both strictly monotonic); 1D in columns or in
        /// rows, equidistant (C resp. R subsets) or with coordinates in the first column resp. row (strictly
        /// monotonic, at least 2 samples; C−1 resp. R−1 subsets); gridless in columns (C ≥ 3: x, y, then C−2 subsets)
        /// or in rows (R ≥ 3).
        /// </summary>
        static List<(bool, bool?, bool?, bool?, int)> Layouts(List<Complex[]> table, int c, int r)
        {
            var list = new List<(bool, bool?, bool?, bool?, int)>();
            if (c == 0 || r == 0)
                return list;
            Func<IEnumerable<double>, bool> monotonic = values =>
            {
                double[] v = values.ToArray();
                if (v.Length < 2) return false;
                int sign = Math.Sign(v[1] - v[0]);
                for (int i = 1; i < v.Length; i++)
                    if (sign == 0 || Math.Sign(v[i] - v[i - 1]) != sign) return false;
                return true;
            };
            double[] firstColumn = table.Select(row => row[0].Re).ToArray();
            double[] firstRow = table[0].Select(v => v.Re).ToArray();
            list.Add((true, true, false, null, 1));
            if (c >= 3 && r >= 3 && monotonic(firstRow.Skip(1)) && monotonic(firstColumn.Skip(1)))
                list.Add((true, true, true, null, 1));
            list.Add((false, true, false, true, c));
            if (c >= 2 && monotonic(firstColumn))
                list.Add((false, true, true, true, c - 1));
            list.Add((false, true, false, false, r));
            if (r >= 2 && monotonic(firstRow))
                list.Add((false, true, true, false, r - 1));
            if (c >= 3)
                list.Add((false, false, null, true, c - 2));
            if (r >= 3)
                list.Add((false, false, null, false, r - 2));
            return list;
        }

        /// <summary>Parses a real number or a complex number a+bi (also a-bi, bi, -i, a+bj).</summary>
        static Complex ParseValue(string text, string decimalSeparator, string groupSeparator, int lineNumber)
        {
            string t = text;
            if (!string.IsNullOrEmpty(groupSeparator))
                t = t.Replace(groupSeparator, "");
            if (!string.IsNullOrEmpty(decimalSeparator) && decimalSeparator != ".")
                t = t.Replace(decimalSeparator, ".");
            t = t.Replace(" ", "").Replace('j', 'i');
            Complex value;
            if (TryParseComplex(t, out value))
                return value;
            throw new FormatException("Line " + lineNumber + ": \"" + text + "\" is not a number.");
        }

        static bool TryParseComplex(string t, out Complex value)
        {
            value = new Complex(0, 0);
            NumberStyles style = NumberStyles.Float;
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (double.TryParse(t, style, inv, out double real))
            {
                value = new Complex(real, 0);
                return true;
            }
            if (!t.EndsWith("i"))
                return false;
            string body = t.Substring(0, t.Length - 1);
            int split = -1;
            for (int k = body.Length - 1; k > 0; k--)
                if ((body[k] == '+' || body[k] == '-') && char.ToLowerInvariant(body[k - 1]) != 'e')
                {
                    split = k;
                    break;
                }
            string reText = split < 0 ? "0" : body.Substring(0, split);
            string imText = split < 0 ? body : body.Substring(split);
            if (imText == "" || imText == "+") imText = "1";
            if (imText == "-") imText = "-1";
            if (double.TryParse(reText, style, inv, out double re) && double.TryParse(imText, style, inv, out double im))
            {
                value = new Complex(re, im);
                return true;
            }
            return false;
        }
    }
}
