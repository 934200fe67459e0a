/*
 * Word-based case conversions for template strings. Each public method returns blank input
 * unchanged; otherwise it splits the input with SplitPhrase and rejoins the words. Capitalize
 * joins with spaces, ToCamelCase with nothing, ToSnakeCase with underscores and ToDashCase with
 * dashes.
 */
using System.Globalization;

namespace MarkupGenerator.Core.TemplateExpressions
{
	internal static class StringExtensions
	{
		public static string Capitalize(this string input)
		{
			if (string.IsNullOrWhiteSpace(input))
				return input;

			return string.Join(' ', SplitPhrase(input)!.Select(CapitalizeWord));
		}

		public static string ToCamelCase(this string input)
		{
			if (string.IsNullOrWhiteSpace(input))
				return input;

			return string.Join(string.Empty, SplitPhrase(input)!.Select(w => CapitalizeWord(w.ToLower(CultureInfo.InvariantCulture))));
		}

		public static string ToSnakeCase(this string input)
		{
			if (string.IsNullOrWhiteSpace(input))
				return input;

			return string.Join('_', SplitPhrase(input)!.Select(w => w.ToLower(CultureInfo.InvariantCulture)));
		}

		public static string ToDashCase(this string input)
		{
			if (string.IsNullOrWhiteSpace(input))
				return input;

			return string.Join('-', SplitPhrase(input)!.Select(w => w.ToLower(CultureInfo.InvariantCulture)));
		}

		private static string[]? SplitPhrase(this string input)
		{
			if (string.IsNullOrWhiteSpace(input))
				return null;

			input = input.Trim('\r', '\n', '\t', ' ');
			IList<string> words;

			// An explicit separator takes priority over case changes, so "my_Value" splits only at
			// the underscore.
			if (input.Contains(' ') || input.Contains('-') || input.Contains('_'))
			{
				// Separated words - split by whitespace, dash or underscore
				words = input.Split(' ', '-', '_');
			}
			else
			{
				// No separators - try to split by CamelCase
				words = new List<string>();

				List<char> wordBuffer = new List<char>();
				foreach (char ch in input)
				{
					// Each uppercase letter starts a new word, so an all-caps run such as "HTML"
					// first becomes four one-letter words.
					if (char.IsUpper(ch))
					{
						if (wordBuffer.Any())
						{
							words.Add(new string(wordBuffer.ToArray()));
							wordBuffer.Clear();
						}
					}

					wordBuffer.Add(ch);
				}

				if (wordBuffer.Any())
					words.Add(new string(wordBuffer.ToArray()));
			}

			// Drops the empty pieces left by doubled or edge separators, such as "a--b".
			string[] result = words.Where(w => !string.IsNullOrEmpty(w)).ToArray();
			// Undoes the per-letter split of all-caps text: "ABC" becomes ["A", "B", "C"] and is
			// merged back into ["ABC"].
			if (result.All(w => w.Length == 1))
			{
				// All words are single characters - merge them into one word
				result = new[] { string.Join(string.Empty, result) };
			}

			return result;
		}

		private static string CapitalizeWord(string word)
		{
			if (string.IsNullOrEmpty(word))
				return word;

			// A word that already starts with a capital is returned as it is, so the rest of the
			// word keeps its case.
			if (char.IsUpper(word[0]))
				return word;

			// char.ToUpper uses the current culture here, whereas the lowercasing in the public
			// methods uses the invariant culture.
			return char.ToUpper(word[0]) + word.Substring(1);
		}
	}
}
