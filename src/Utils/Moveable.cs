/*
 * Time-based tweening and change tracking for per-frame code. Moveable keeps the clock of one
 * eased move, which MoveableFloat and MoveableVector3 use to blend From toward To. MoveableInt and
 * MoveableBool pair a target that changes at once with a display value that follows it. The
 * Version structs report whether the latest Set changed a value, and SimpleAnimator gives a 0..1
 * progress. Each type that moves needs OnUpdate called once per frame with the elapsed seconds;
 * its values then reflect the last update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
	/// <summary>Timing of an eased move: duration = 1 / rate, Fraction runs 0..1.</summary>
	public abstract class Moveable
	{
		private float Time;
		private float Duration;
		private Func<float, float> Ease;

		protected void StartMove(float rate, Func<float, float> ease)
		{
			Time = 0f;
			// Example: a rate of 2 gives a move that lasts 0.5 seconds.
			Duration = 1f / rate;
			Ease = ease;
		}

		protected void StopMove()
		{
			Ease = null;
		}

		protected float Fraction
		{
			// With no easing set, Fraction is 1, so Current equals To.
			get { return Ease == null ? 1f : Ease(Time / Duration); }
		}

		public void OnUpdate(float elapse)
		{
			Time += elapse;
			// Dropping the easing once the time is up makes Fraction exactly 1, so the move ends
			// on its target.
			if (Time >= Duration)
			{
				StopMove();
			}
		}
	}

	public class MoveableFloat : Moveable
	{
		private float From;
		private float To;

		public MoveableFloat(float initial)
		{
			Set(initial);
		}

		public float Current
		{
			// Blends linearly between From and To using the eased fraction.
			get { return From + (To - From) * Fraction; }
		}

		public void Set(float value)
		{
			// Setting From and To to the same value and stopping the move places the value with no
			// animation.
			From = To = value;
			StopMove();
		}

		public void MoveToWithConstTime(float target, float rate, Func<float, float> ease)
		{
			// Current is read before To changes and before StartMove resets the clock. A move that
			// starts mid-way therefore continues from the shown position without a jump.
			From = Current;
			To = target;
			StartMove(rate, ease);
		}
	}

	public class MoveableVector3 : Moveable
	{
		private Vector3 From;
		private Vector3 To;

		public Vector3 Current
		{
			get { return From + (To - From) * Fraction; }
		}

		public void Set(Vector3 value)
		{
			From = To = value;
			StopMove();
		}

		// the last argument is not used
		public void MoveWithConstTime(Vector3 target, float rate, Func<float, float> ease, bool flag = false)
		{
			From = Current;
			To = target;
			StartMove(rate, ease);
		}
	}

	/// <summary>CurrentInt is the target at once; CurrentFloat moves to it.</summary>
	public class MoveableInt
	{
		/// <summary>
		/// The float follows the integer. CurrentInt changes at once, while CurrentFloat animates
		/// toward it.
		/// </summary>
		private readonly MoveableFloat Position = new MoveableFloat(0f);

		public int CurrentInt { get; private set; }

		public float CurrentFloat
		{
			get { return Position.Current; }
		}

		public void Set(int value)
		{
			CurrentInt = value;
			Position.Set(value);
		}

		/// <summary>Takes 1/moveSpeed per step, or 1/moveSpeed in all when speedUp.</summary>
		public void MoveTo(int target, float moveSpeed, Func<float, float> func, bool speedUp)
		{
			// The distance is measured from the shown float, which may be mid-move, not from
			// CurrentInt.
			var distance = Math.Abs(target - Position.Current);
			CurrentInt = target;
			// Example: moving from 0 to 4 at moveSpeed 2 uses rate 2 / 4, so it lasts 2 seconds;
			// with speedUp it lasts 0.5 seconds. A distance of 1 or less, including 0, uses
			// moveSpeed directly, which avoids dividing by zero.
			Position.MoveToWithConstTime(target, speedUp || distance <= 1f ? moveSpeed : moveSpeed / distance, func);
		}

		public void Shift(int delta, float speed, Func<float, float> func)
		{
			// The shift counts from the target, so two quick shifts of +1 end at +2 even while the
			// first is still animating.
			MoveTo(CurrentInt + delta, speed, func, false);
		}

		public void OnUpdate(float elapse)
		{
			Position.OnUpdate(elapse);
		}
	}

	/// <summary>ValueBool is the target at once; ValueFloat follows it at Speed per second.</summary>
	public class MoveableBool
	{
		/// <summary>
		/// At 3 per second, a full swing between 0 and 1 takes a third of a second.
		/// </summary>
		private float Speed = 3f;
		/// <summary>
		/// This starts as a default struct, so the first OnUpdate always reports a change.
		/// </summary>
		private VersionBool ZeroVersion;

		public bool ValueBool { get; private set; }
		public float ValueFloat { get; private set; }

		public MoveableBool(bool initial)
		{
			Set(initial, true);
		}

		/// <summary>Whether IsZero() changed at the last OnUpdate.</summary>
		public VersionBool IsZeroVersion
		{
			get { return ZeroVersion; }
		}

		public void SetSpeed(float perSecond)
		{
			Speed = perSecond;
		}

		public void Set(bool target)
		{
			ValueBool = target;
		}

		public void Set(bool target, bool instantly)
		{
			ValueBool = target;
			if (instantly)
			{
				// Without instantly, only the target changes, and ValueFloat moves toward it over
				// later updates.
				ValueFloat = target ? 1f : 0f;
			}
		}

		public void OnUpdate(float elapse)
		{
			// MoveTowards lands exactly on 0 or 1, so the exact comparisons in IsZero and IsOne
			// become true.
			ValueFloat = Mathf.MoveTowards(ValueFloat, ValueBool ? 1f : 0f, Speed * elapse);
			ZeroVersion.Set(IsZero());
		}

		public bool IsZero() { return ValueFloat == 0f; }
		public bool IsOne() { return ValueFloat == 1f; }
		public bool NoZero() { return ValueFloat > 0f; }
	}

	/// <summary>Remembers whether the last Set changed the value; the first Set of a default instance does.</summary>
	public struct VersionValue<T>
	{
		private bool Defined;

		public T CurrentValue { get; private set; }
		public bool Changed { get; private set; }

		public VersionValue(T initial)
		{
			Defined = true;
			CurrentValue = initial;
			Changed = false;
		}

		public void Set(T value)
		{
			// Compares with the type's default equality, so floats must match exactly to count as
			// unchanged.
			Changed = !Defined || !EqualityComparer<T>.Default.Equals(CurrentValue, value);
			Defined = true;
			CurrentValue = value;
		}
	}

	public struct VersionBool
	{
		/// <summary>
		/// Value is a mutable struct: the IsZeroVersion property returns a copy, so callers can
		/// read it but a Set on that copy has no effect on the original.
		/// </summary>
		private VersionValue<bool> Value;

		public VersionBool(bool initial)
		{
			Value = new VersionValue<bool>(initial);
		}

		public void Set(bool value) { Value.Set(value); }
		public bool CurrentValue { get { return Value.CurrentValue; } }
		public bool Changed { get { return Value.Changed; } }
		/// <summary>
		/// True only after a Set that turned the value from false to true, or after the first Set
		/// of a default instance.
		/// </summary>
		public bool BecomeTrue() { return Changed && CurrentValue; }
		public bool BecomeFalse() { return Changed && !CurrentValue; }
	}

	public struct VersionFloat01
	{
		private VersionValue<float> Value;

		public VersionFloat01(float initial)
		{
			Value = new VersionValue<float>(Mathf.Clamp01(initial));
		}

		/// <summary>
		/// The value is clamped before it is compared: after 1, a Set of 1.5 stores 1 and reports
		/// no change.
		/// </summary>
		public void Set(float value) { Value.Set(Mathf.Clamp01(value)); }
		public float CurrentValue { get { return Value.CurrentValue; } }
		public bool Changed { get { return Value.Changed; } }
	}

	public struct VersionColor
	{
		private VersionValue<Color> Value;

		/// <summary>
		/// This type has no constructor, so the first Set always reports a change.
		/// </summary>
		public void Set(Color value) { Value.Set(value); }
		public Color CurrentValue { get { return Value.CurrentValue; } }
		public bool Changed { get { return Value.Changed; } }
	}

	/// <summary>Progress 0..1 over a duration; Finished is true only for the update that completes it.</summary>
	public class SimpleAnimator
	{
		private float Duration;
		private bool Running;

		public float Progress { get; private set; }
		public bool Finished { get; private set; }

		public SimpleAnimator(float duration)
		{
			Duration = duration;
		}

		public bool InProgress
		{
			// This also covers the update that finished the run, so a caller can read Progress 1
			// once before InProgress turns false.
			get { return Running || Finished; }
		}

		public void Start()
		{
			Progress = 0f;
			Running = true;
			Finished = false;
		}

		public void Start(float duration)
		{
			Duration = duration;
			Start();
		}

		public void OnUpdate(float elapse)
		{
			// Clearing this first keeps Finished true for a single update only.
			Finished = false;
			if (!Running)
			{
				return;
			}
			// A duration of zero or less finishes on the first update. Example: a duration of 2
			// with updates of 0.5 adds 0.25 each time and finishes on the fourth.
			Progress = Duration <= 0f ? 1f : Math.Min(1f, Progress + elapse / Duration);
			if (Progress >= 1f)
			{
				Running = false;
				Finished = true;
			}
		}
	}
}
