/*
 * Loads level layouts from text files into memory, lets an editor create, rename, reorder, swap
 * and remove them, and writes them back. LevelList.txt names each level file, one name per line.
 * Each name also encodes its LevelNumber in the form level_L_S. LevelDictionary maps each
 * LevelNumber to its pair, and LevelList fixes the order used when saving. LevelNumber does not
 * override equality, so the dictionary and List lookups match keys by reference. Exist and Get
 * therefore scan with CompareHelper.IsEqual instead. Remove, Move and Rename need the exact
 * instances held in LevelList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataBaseLib;
using Utils;

namespace GameLogic
{
	public class LevelDataBase
	{
		private readonly Dictionary<LevelNumber, LevelPair> LevelDictionary = new Dictionary<LevelNumber, LevelPair>();
		public List<LevelNumber> LevelList = new List<LevelNumber>();

		private const string LevelListFileName = "LevelList.txt";
		private const string LevelExtension = ".txt";

		private const string CaptionToken = "caption";
		private const string RowToken = "row";
		private const string ColumnToken = "column";
		private const string ColorToken = "color";

		private readonly IResourceLoader ResourceLoader;
		private readonly string Path;

		public LevelDataBase(IResourceLoader resourceLoader, string path)
		{
			this.ResourceLoader = resourceLoader;
			this.Path = path;
			this.Load();
		}

		private void Load()
		{
			this.LevelDictionary.Clear();
			var levelNameList = this.LoadLevelList(this.Path + LevelListFileName);
			foreach (var levelName in levelNameList)
			{
				var levelData = this.LoadLevel(this.Path + levelName + LevelExtension);
				var levelNumber = NameToLevelNumber(levelName);
				this.LevelDictionary.Add(levelNumber, new LevelPair(levelNumber, levelName, levelData));
			}
			// LevelList is rebuilt from the pairs' own LevelNumber objects, which are the
			// dictionary's keys, so later reference lookups find them.
			this.LevelList = this.LevelDictionary.Values.Select(p => p.LevelNumber).ToList();
		}

		public void Save()
		{
			this.SaveLevelList(this.Path + LevelListFileName);
			// The dictionary's iteration order does not matter here; only the list file records
			// the order.
			foreach (var pair in this.LevelDictionary)
			{
				this.SaveLevel(this.Path + pair.Value.LevelName + LevelExtension, pair.Value.LevelData);
			}
			UnityEngine.Debug.Log("SAVED");
		}

		private List<string> LoadLevelList(string path)
		{
			var text = this.ResourceLoader.ReadAllText(path);
			var stringParser = new StringParser(text);
			var result = new List<string>();
			while (!stringParser.EndOfFile())
			{
				var levelNameString = stringParser.ReadString();
				result.Add(levelNameString);
			}
			return result;
		}

		public void SaveLevelList(string file)
		{
			var listString = string.Empty;
			foreach (var levelNumber in this.LevelList)
			{
				// Indexing by each list entry works only while LevelList and the dictionary share
				// the same instances.
				listString += this.LevelDictionary[levelNumber].LevelName + "\n";
			}
			this.ResourceLoader.WriteAllText(file, listString);
		}

		private void SaveLevel(string file, LevelData levelData)
		{
			var sw = new StringWriter();
			sw.WriteLine("{0} {1}", CaptionToken, levelData.Caption);
			sw.WriteLine("{0} {1}", RowToken, levelData.LevelGrid.RowCount);
			sw.WriteLine("{0} {1}", ColumnToken, levelData.LevelGrid.ColumnCount);
			sw.WriteLine();
			foreach (var index in SetInfoHelper.LevelColorSlot)
			{
				// Writes tokens such as "color" followed by the slot index; LoadLevel expects
				// ColorToken + index in the same order, so the two must change together.
				sw.WriteLine("{0}{1} {2}", ColorToken, index, levelData.ColorCrystalArray.Get(index));
			}
			sw.WriteLine();
			foreach (var row in levelData.LevelGrid.LevelRow)
			{
				foreach (var column in levelData.LevelGrid.LevelColumn)
				{
					var index = levelData.LevelGrid.GetIndex(row, column);
					if (levelData.CellColor.Get(index).IsEmptyColor())
					{
						// A '.' marks an empty cell; LoadLevel tests only the first character of
						// each cell string for this.
						sw.Write(".\t");
					}
					else
					{
						sw.Write("{0}\t", levelData.CellColor.Get(index));
					}
				}
				sw.WriteLine();
			}
			levelData.ExistChanges = false;
			sw.Close();
			this.ResourceLoader.WriteAllText(file, sw.ToString());
		}

		private LevelData LoadLevel(string path)
		{
			var text = this.ResourceLoader.ReadAllText(path);
			var reader = new StringParser(text);
			// A file without a caption token loads with "." as its caption.
			var caption = ".";
			if (reader.TryReadString(CaptionToken))
			{
				caption = reader.ReadLine();
			}
			reader.ReadString(RowToken);
			var rowNumber = reader.ReadInt();
			reader.ReadString(ColumnToken);
			var columnNumber = reader.ReadInt();
			// The row and column counts read just above size the grid, and the cell loops below
			// read exactly rows times columns cell strings.
			var levelData = new LevelData(rowNumber, columnNumber);
			levelData.Caption = caption;
			foreach (var index in SetInfoHelper.LevelColorSlot)
			{
				reader.ReadString(ColorToken + index);
				var paletteSlot = reader.ReadIndex<PaletteSlot>();
				levelData.ColorCrystalArray.Set(index, paletteSlot);
			}
			foreach (var row in levelData.LevelGrid.LevelRow)
			{
				foreach (var column in levelData.LevelGrid.LevelColumn)
				{
					var index = levelData.LevelGrid.GetIndex(row, column);
					var colorString = reader.ReadString();
					if (colorString[0] == '.')
					{
						levelData.CellColor.Set(index, LevelColorSlot.EmptyColor());
					}
					else
					{
						var colorNumber = int.Parse(colorString);
						levelData.CellColor.Set(index, new Index1<LevelColorSlot>(colorNumber));
					}
				}
			}
			// Runs after every cell is set, so the recalculation covers the whole grid.
			levelData.RecalculateColorUsage();
			return levelData;
		}

		public LevelPair Create(LevelNumber levelNumber)
		{
			var name = GetName(levelNumber);
			// A new level starts as an empty grid of 15 rows and 20 columns, flagged as changed so
			// it counts as unsaved.
			var levelData = new LevelData(15, 20);
			levelData.ExistChanges = true;
			var pair = new LevelPair(levelNumber, name, levelData);
			this.LevelDictionary.Add(levelNumber, pair);
			this.LevelList.Add(levelNumber);
			return pair;
		}

		/// <summary>
		/// Matches by LevelData reference and throws if the object is not held by any pair.
		/// </summary>
		public LevelNumber GetLevelNumber(LevelData levelData)
		{
			foreach (var levelPair in this.LevelDictionary)
			{
				if (ReferenceEquals(levelPair.Value.LevelData, levelData))
				{
					return levelPair.Key;
				}
			}
			throw new Exception();
		}

		public bool Exist(LevelNumber levelNumber)
		{
			foreach (var levelPair in this.LevelDictionary)
			{
				if (CompareHelper.IsEqual(levelPair.Key, levelNumber))
				{
					return true;
				}
			}
			return false;
		}

		public LevelPair Get(LevelNumber levelNumber)
		{
			foreach (var levelPair in this.LevelDictionary)
			{
				if (CompareHelper.IsEqual(levelPair.Key, levelNumber))
				{
					return levelPair.Value;
				}
			}
			throw new Exception(string.Format("There is no level with number {0} {1}", levelNumber.Level, levelNumber.Sublevel));
		}

		static private string GetName(LevelNumber levelNumber)
		{
			return string.Format("level_{0}_{1}", levelNumber.Level, levelNumber.Sublevel);
		}

		/// <summary>
		/// Expects two underscores. For "level_3_2" the underscores sit at 5 and 7, so level is
		/// Substring(6, 1) = "3" and sublevel is Substring(8) = "2".
		/// </summary>
		static public LevelNumber NameToLevelNumber(string name)
		{
			var firstUnderscore = name.IndexOf('_');
			var secondUnderscore = name.IndexOf('_', firstUnderscore + 1);

			var level = name.Substring(firstUnderscore + 1, secondUnderscore - firstUnderscore - 1);
			var sublevel = name.Substring(secondUnderscore + 1);
			return new LevelNumber(new Index1<LevelSet>(int.Parse(level)), new Index1<SublevelSet>(int.Parse(sublevel)));
		}

		public void Rename(LevelNumber levelNumber, string name)
		{
			var newLevelNumber = NameToLevelNumber(name);
			if (CompareHelper.NotEqual(levelNumber, newLevelNumber) && this.Exist(newLevelNumber))
			{
				return; // the name of another level: LevelNumber has no value equality, so ContainsKey below never finds it
			}
			var levelPair = this.LevelDictionary[levelNumber];
			// When the new name parses to the same number, only LevelName changes. Otherwise the
			// pair is rekeyed and the new number takes the old one's place in LevelList, so the
			// save order is kept.
			if (CompareHelper.NotEqual(levelNumber, newLevelNumber) && !this.LevelDictionary.ContainsKey(newLevelNumber))
			{
				levelPair.LevelNumber = newLevelNumber;
				this.LevelDictionary.Remove(levelNumber);
				this.LevelDictionary.Add(newLevelNumber, levelPair);
				var index = this.LevelList.IndexOf(levelNumber);
				this.LevelList[index] = newLevelNumber;
			}
			levelPair.LevelName = name;
		}

		public void Remove(LevelNumber levelNumber)
		{
			this.LevelDictionary.Remove(levelNumber);
			this.LevelList.Remove(levelNumber);
		}

		/// <summary>
		/// Swaps the level with its neighbour delta places away; a target outside the list leaves
		/// the order unchanged.
		/// </summary>
		public void Move(LevelNumber levelNumber1, int delta)
		{
			var index1 = this.LevelList.IndexOf(levelNumber1);
			var index2 = index1 + delta;
			if (index2 >= 0 && index2 < this.LevelList.Count)
			{
				var levelNumber2 = this.LevelList[index2];
				this.LevelList[index2] = levelNumber1;
				this.LevelList[index1] = levelNumber2;
			}
		}

		/// <summary>
		/// Only the grids trade places: each pair keeps its number and name, so level A's file will
		/// hold B's layout on the next Save.
		/// </summary>
		public void Swap(LevelNumber levelNumber1, LevelNumber levelNumber2)
		{
			var pair1 = this.Get(levelNumber1);
			var pair2 = this.Get(levelNumber2);
			var data1 = pair1.LevelData;
			var data2 = pair2.LevelData;
			pair1.LevelData = data2;
			pair2.LevelData = data1;
		}
	}
}
