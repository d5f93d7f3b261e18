/*
 * Abbreviates an identifier. Each camel-case word is cut just before its second vowel, unless at
 * most three characters would remain from that vowel, and a suffix shows whether the result got
 * shorter. When other words are given, the longest prefix shared with any of them is shortened
 * first as one piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DependDB.Util {
	public static class StringShortener {
		/// <summary>
		/// Example: "DependencyDetail" with no word list splits into "Dependency" and "Detail";
		/// "Dependency" becomes "Dep", giving "DepDetail." because the result is shorter than the input.
		/// </summary>
		public static string Shorten(string s, IEnumerable<string> discernableWords = null, string shortenedSuffix = ".", string unshortenedSuffix = "") {
			StringBuilder sb = new StringBuilder();
			// A word list that is not null must not be empty, because Max over no values throws.
			// With the list ["DependencyGraph"], "DependencyDetail" shares the 10-character prefix
			// "Dependency", which becomes "Dep".
			int insignificantChars = discernableWords != null ? CountInsignificantChars(s, discernableWords) : 0;
			if(insignificantChars > 0) {
				sb.Append(ShortenTillXthVowel(s.Substring(0, insignificantChars), 2, 3));
				s = s.Substring(insignificantChars);
			}
			foreach(string word in CamelSplit(s)) {
				sb.Append(ShortenTillXthVowel(word, 2, 3));
			}
			// s now holds only the text after the prefix, so adding the prefix length compares
			// against the full input.
			sb.Append(sb.Length < s.Length + insignificantChars ? shortenedSuffix : unshortenedSuffix);
			return sb.ToString();
		}

		private static IEnumerable<string> CamelSplit(string word) {
			if(word.Length <= 0) {
				yield break;
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(word[0]);
			for(int i = 1; i < word.Length; i++) {
				// A new piece starts at each upper-case letter after the first character, so "ABC"
				// gives "A", "B" and "C".
				if(char.IsUpper(word[i])) {
					yield return sb.ToString();
					sb.Clear();
				}
				sb.Append(word[i]);
			}
			yield return sb.ToString();
		}

		private static string ShortenTillXthVowel(string s, int x, int tolerance) {
			StringBuilder sb = new StringBuilder();
			int vowelCount = 0;
			int counter = 0;
			while(counter < s.Length) {
				if(IsVowel(s[counter])) {
					vowelCount++;
				}
				if(vowelCount == x) {
					// For "Detail", counter reaches the second vowel at 3 with 3 characters left,
					// so the word is kept whole. Words with fewer than two vowels fall through and
					// come back unchanged.
					if(s.Length - counter <= tolerance) {
						return s;
					}
					return sb.ToString();
				}
				sb.Append(s[counter++]);
			}
			return sb.ToString();
		}

		private static int CountInsignificantChars(string word, IEnumerable<string> otherWords) {
			return otherWords.Max(w => FindEarliestDifference(word, w));
		}

		private static int FindEarliestDifference(string word, string otherWord) {
			for(int i = 0; i < word.Length; i++) {
				if(i >= otherWord.Length || word[i] != otherWord[i]) {
					return i;
				}
			}
			return word.Length;
		}

		private static bool IsVowel(char c) {
			c = char.ToLowerInvariant(c);
			switch(c) {
				case 'a':
				case 'e':
				case 'i':
				case 'o':
				case 'u':
					return true;
				default:
					return false;
			}
		}
	}
}
