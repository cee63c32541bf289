/*
 * Reads text resources through Unity's Resources.Load, prefixing each name with the given path and
 * dropping its extension. Only the existence check and the text read work; the byte read and the
 * write always throw.
 */
using System;
using UnityEngine;
using Utils;
using DataBaseLib;

namespace GameLogic {

	public class UnityResourceLoader : IResourceLoader {
		private readonly string Path;
		private readonly LogMessager LogMessager;

		public UnityResourceLoader(string path, LogMessager logMessager) {
			Path = path;
			this.LogMessager = logMessager;
		}

		public bool Exists(string file) {
			// Path and file are joined with no separator, so Path must end with one where needed.
			// Any asset type counts as existing here, while ReadAllText also requires a TextAsset.
			return Resources.Load(FilePathHelper.RemoveExtension(Path + file)) != null;
		}

		public string ReadAllText(string file) {
			var resourceName = FilePathHelper.RemoveExtension(Path + file);
			var textAsset = Resources.Load(resourceName) as TextAsset;
			if (textAsset == null)
				throw new Exception("File not found: " + resourceName);
			return textAsset.text;
		}

		public byte[] ReadAllBytes(string file) {
			throw new Exception("UnityResourceLoader anable ReadAllBytes");
		}

		public void WriteAllText(string path, string contents) {
			throw new Exception("UnityResourceLoader anable WriteAllText");
		}
	}
}
