using System;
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
			return int.Parse(text);
		}

		public float ReadFloat() {
			var text = ReadString();
			return float.Parse(text);
		}

		public string ReadString() {
			var end = Position;
			while (end < Content.Length && !EmptyChar(Content[end]))
				end++;
			var result = Content.Substring(Position, end - Position);
			while (end < Content.Length && EmptyChar(Content[end]))
				end++;
			Position = end;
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
			if (PositionLabel == -1)
				throw new Exception();
			Position = PositionLabel;
			PositionLabel = -1;
		}
	}
}
