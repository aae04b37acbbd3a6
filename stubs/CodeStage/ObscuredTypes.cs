// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): plain values that JsonUtility saves through one public field.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		/// <summary>The plain value; JsonUtility saves and loads it.</summary>
		public int value;

		public ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
		public static implicit operator int(ObscuredInt obscured) => obscured.value;

		public bool Equals(ObscuredInt other) => value == other.value;
		public override bool Equals(object other) => other is ObscuredInt obscured && Equals(obscured);
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
	}

	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		/// <summary>The plain value; JsonUtility saves and loads it.</summary>
		public bool value;

		public ObscuredBool(bool value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
		public static implicit operator bool(ObscuredBool obscured) => obscured.value;

		public bool Equals(ObscuredBool other) => value == other.value;
		public override bool Equals(object other) => other is ObscuredBool obscured && Equals(obscured);
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
	}

	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		/// <summary>The plain value; JsonUtility saves and loads it.</summary>
		public string value;

		public ObscuredString(string value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
		public static implicit operator string(ObscuredString obscured) => obscured?.value;

		public bool Equals(ObscuredString other) => other != null && value == other.value;
		public override bool Equals(object other) => other is ObscuredString obscured && Equals(obscured);
		public override int GetHashCode() => value?.GetHashCode() ?? 0;
		public override string ToString() => value;
	}
}
