/*
 * Edits one colour component as text written and parsed with the invariant culture, so "0.5"
 * round-trips on any locale; non-numeric text makes GetValue throw.
 */
using System.Globalization;
using UnityEngine;

namespace GameLogic
{
	// one component (0..1) of a palette colour
	public class ColorInputFieldGui : InputFieldGui
	{
		public ColorInputFieldGui(GameObject gameObject)
			: base(gameObject)
		{
		}

		public float GetValue()
		{
			return float.Parse(Text, CultureInfo.InvariantCulture);
		}

		public void SetValue(float value)
		{
			SetText(value.ToString(CultureInfo.InvariantCulture));
		}
	}
}
