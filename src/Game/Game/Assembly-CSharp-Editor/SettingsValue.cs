/*
 * Stores one typed setting either in Unity PlayerPrefs or in a text file, and keeps an in-memory
 * copy of it. SettingsValue<T> holds the cached value and decides when to read or write.
 * Subclasses only say how to test for, read, write and delete the stored entry. InitDefault must
 * run before Value is read: until then the getter returns default(T), because the getter never
 * touches storage. After that, every Value assignment updates the cache and writes through to
 * storage at once.
 */
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GameLogic
{
	public abstract class SettingsValue<T>
	{
		/// <summary>
		/// The only copy Value reads; Reset does not clear it, so the old value is still returned
		/// until it is assigned again or InitDefault runs again.
		/// </summary>
		private T CachedValue;

		public T Value
		{
			get { return this.CachedValue; }
			set
			{
				this.CachedValue = value;
				this.Set(value);
			}
		}

		/// <summary>
		/// A stored entry wins over defaultValue. If nothing is stored yet, the default is cached
		/// and also written, so the next run finds it through Exist.
		/// </summary>
		public void InitDefault(T defaultValue)
		{
			if (this.Exist())
			{
				this.CachedValue = this.Get();
			}
			else
			{
				this.CachedValue = defaultValue;
				this.Set(defaultValue);
			}
		}

		protected abstract T Get();

		protected abstract void Set(T value);

		protected abstract bool Exist();

		public abstract void Reset();
	}

	public abstract class PlayerPrefsValue<T> : SettingsValue<T>
	{
		/// <summary>
		/// Used both as the PlayerPrefs key for Exist and Reset and as the key used by the typed
		/// subclasses.
		/// </summary>
		protected readonly string Param;

		protected PlayerPrefsValue(string param)
		{
			this.Param = param;
		}

		protected override bool Exist()
		{
			return PlayerPrefs.HasKey(this.Param);
		}

		public override void Reset()
		{
			PlayerPrefs.DeleteKey(this.Param);
		}
	}

	public abstract class FileValue<T> : SettingsValue<T>
	{
		private readonly string FilePath;

		protected FileValue(string filePath)
		{
			this.FilePath = filePath;
		}

		/// <summary>
		/// File.ReadAllText throws on a missing file, which is why InitDefault checks Exist before
		/// calling this.
		/// </summary>
		protected override T Get()
		{
			return this.Deserialize(File.ReadAllText(this.FilePath));
		}

		protected override void Set(T value)
		{
			File.WriteAllText(this.FilePath, this.Serialize(value));
		}

		protected override bool Exist()
		{
			return File.Exists(this.FilePath);
		}

		public override void Reset()
		{
			File.Delete(this.FilePath);
		}

		protected abstract string Serialize(T value);

		protected abstract T Deserialize(string value);
	}

	public class StringFileValue : FileValue<string>
	{
		public StringFileValue(string filePath)
			: base(filePath)
		{
		}

		protected override string Serialize(string value)
		{
			return value;
		}

		protected override string Deserialize(string value)
		{
			return value;
		}
	}

	public class IntFileValue : FileValue<int>
	{
		public IntFileValue(string filePath)
			: base(filePath)
		{
		}

		protected override string Serialize(int value)
		{
			return value.ToString();
		}

		protected override int Deserialize(string value)
		{
			// Uses the current culture, the same as Serialize's ToString, so the file reads back
			// correctly when written and read under the same culture.
			return int.Parse(value);
		}
	}

	public class BoolFileValue : FileValue<bool>
	{
		public BoolFileValue(string filePath)
			: base(filePath)
		{
		}

		protected override string Serialize(bool value)
		{
			// bool.ToString writes "True" or "False"; bool.Parse accepts either regardless of
			// case.
			return value.ToString();
		}

		protected override bool Deserialize(string value)
		{
			return bool.Parse(value);
		}
	}

	public class FloatFileValue : FileValue<float>
	{
		public FloatFileValue(string filePath)
			: base(filePath)
		{
		}

		protected override string Serialize(float value)
		{
			// Invariant culture keeps the decimal point fixed, so 1.5 is written as "1.5" and
			// parses back the same under any system locale.
			return value.ToString(CultureInfo.InvariantCulture);
		}

		protected override float Deserialize(string value)
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}
	}

	public class StringPlayerPrefsValue : PlayerPrefsValue<string>
	{
		/// <summary>
		/// Holds the same key the base constructor got, because both receive the constructor
		/// argument.
		/// </summary>
		private new readonly string Param;

		public StringPlayerPrefsValue(string param)
			: base(param)
		{
			this.Param = param;
		}

		protected override string Get()
		{
			return PlayerPrefs.GetString(this.Param);
		}

		protected override void Set(string value)
		{
			PlayerPrefs.SetString(this.Param, value);
		}
	}

	public class IntPlayerPrefsValue : PlayerPrefsValue<int>
	{
		public IntPlayerPrefsValue(string param)
			: base(param)
		{
		}

		protected override int Get()
		{
			return PlayerPrefs.GetInt(this.Param);
		}

		protected override void Set(int value)
		{
			PlayerPrefs.SetInt(this.Param, value);
		}
	}

	public class FloatPlayerPrefsValue : PlayerPrefsValue<float>
	{
		public FloatPlayerPrefsValue(string param)
			: base(param)
		{
		}

		protected override float Get()
		{
			return PlayerPrefs.GetFloat(this.Param);
		}

		protected override void Set(float value)
		{
			PlayerPrefs.SetFloat(this.Param, value);
		}
	}

	public class BoolPlayerPrefsValue : PlayerPrefsValue<bool>
	{
		public BoolPlayerPrefsValue(string param)
			: base(param)
		{
		}

		protected override bool Get()
		{
			// Any nonzero stored int reads as true; Set only ever writes 1 or 0.
			return PlayerPrefs.GetInt(this.Param) != 0;
		}

		protected override void Set(bool value)
		{
			PlayerPrefs.SetInt(this.Param, value ? 1 : 0);
		}
	}
}
