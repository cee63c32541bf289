/*
 * Keeps one Color per PaletteSlot index in a text file reached through IResourceLoader, loading
 * every slot in the constructor and rewriting the whole file on each SetColor. Each line holds the
 * slot token joined to its index, then red, green and blue; alpha is not stored and is always 1
 * after loading.
 */
using System.Globalization;
using System.IO;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	public class PaletteData
	{
		public const string PaletteFileName = "palette.txt";
		private const string PaletteSlotToken = "paletteSlot";

		private readonly IResourceLoader ResourceLoader;
		private Array1<PaletteSlot, Color> Color;
		private readonly string Path;

		public PaletteData(IResourceLoader resourceLoader, string path)
		{
			ResourceLoader = resourceLoader;
			Color = new Array1<PaletteSlot, Color>(new PaletteSlot());
			Path = path;
			Load();
		}

		public Color GetColor(Index1<PaletteSlot> index1)
		{
			return Color.Get(index1);
		}

		public void SetColor(Index1<PaletteSlot> index1, Color color)
		{
			Color.Set(index1, color);
			Save();
		}
		
		private void Load()
		{
			string text = ResourceLoader.ReadAllText(Path);
			StringParser parser = new StringParser(text);
			
			foreach (var index1 in Color.TraverseIndex())
			{
				// Passes the token for this slot in TraverseIndex order, the same token and order
				// that Save writes.
				parser.ReadString(string.Format("{0}{1}", PaletteSlotToken, index1));
				var r = parser.ReadFloat();
				var g = parser.ReadFloat();
				var b = parser.ReadFloat();
			
				Color.Set(index1, new Color(r, g, b, 1.0f));
			}
		}

		public void Save()
		{
			// Invariant culture keeps the float formatting independent of the machine's locale.
			var textWriter = new StringWriter(CultureInfo.InvariantCulture);
			
			foreach (var pair in Color.TraverseWithIndex())
			{
				textWriter.WriteLine("{0}{1} {2} {3} {4}", PaletteSlotToken, pair.Index, pair.Object.r, pair.Object.g, pair.Object.b);
			}
			
			textWriter.Close();
			
			ResourceLoader.WriteAllText(Path, textWriter.ToString());
		}
	}
}
