/*
 * Reads a string as a sequence of tokens, where any character at or below a space counts as a
 * separator. ReadString does the core work: the typed readers, the pattern checks and the
 * lookahead of TryReadString all build on it, and each read leaves Position at the start of the
 * next token. TryReadString saves a single position label and restores it on a mismatch.
 */
using System;
using System.Globalization;
using Utils;

namespace GameLogic {

	public class StringParser {
		private readonly string Content;
		private int Position;
		private int PositionLabel = -1;

		public StringParser(string content) {
			Content = content;
		}

		public Index1<TCategoryObject> ReadIndex<TCategoryObject>() {
			var value = ReadInt();
			return new Index1<TCategoryObject>(value);
		}

		public int ReadInt() {
			var text = ReadString();
			// int.Parse uses the current culture, while ReadFloat uses the invariant one, so
			// floats must use '.' as the decimal point.
			return int.Parse(text);
		}

		public float ReadFloat() {
			var text = ReadString();
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		public string ReadString() {
			// Example: on "ab  cd" from Position 0, this returns "ab" and leaves Position at 4; at
			// the end of the content it returns an empty string.
			var end = Position;
			while (end < Content.Length && !EmptyChar(Content[end]))
				end++;
			var result = Content.Substring(Position, end - Position);
			while (end < Content.Length && EmptyChar(Content[end]))
				end++;
			Position = end;
			return result;
		}

		// The rest of the line after the last token read, spaces kept; empty when that token ended its line.
		public string ReadLine() {
			var start = Position;
			// Walks back over separators to see whether a newline lies between the last token and
			// Position. Example: on "a b c\nd" after reading "a", no newline is found, "b c" is
			// returned and Position lands on "d".
			while (start > 0 && Content[start - 1] != '\n' && EmptyChar(Content[start - 1]))
				start--;
			if (start > 0 && Content[start - 1] == '\n')
				return string.Empty;
			var end = Content.IndexOf('\n', Position);
			var result = Content.Substring(Position, (end < 0 ? Content.Length : end) - Position).TrimEnd();
			Position += result.Length;
			while (Position < Content.Length && EmptyChar(Content[Position]))
				Position++;
			return result;
		}

		public void ReadString(string pattern) {
			var text = ReadString();
			if (text != pattern)
				throw new Exception(string.Format("Pattern mistmatch. Expected '{0}', received '{1}'", pattern, text));
		}

		public bool TryReadString(string pattern) {
			SetLabel();
			var text = ReadString();
			if (text == pattern)
				return true;
			BackToLabel();
			return false;
		}

		public bool EndOfFile() {
			return Position >= Content.Length;
		}

		private static bool EmptyChar(char c) {
			return c <= ' ';
		}

		private void SetLabel() {
			PositionLabel = Position;
		}

		private void BackToLabel() {
			// There is only one label, so a restore without a preceding SetLabel, or a second
			// restore, throws.
			if (PositionLabel == -1)
				throw new Exception();
			Position = PositionLabel;
			PositionLabel = -1;
		}
	}
}
