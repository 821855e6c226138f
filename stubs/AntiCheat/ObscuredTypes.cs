// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat; the library is not available here): plain
// holders of their value with the implicit conversions and arithmetic of the type they hide.
namespace CodeStage.AntiCheat
{
	// The scripts say `using CodeStage.AntiCheat;`, so the namespace has to exist.
	internal static class NamespaceAnchor { }
}

namespace CodeStage.AntiCheat.Storage
{
	// The scripts say `using CodeStage.AntiCheat.Storage;`, so the namespace has to exist.
	internal static class NamespaceAnchor { }
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt : System.IEquatable<ObscuredInt>
	{
		readonly int value;
		ObscuredInt(int value) { this.value = value; }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.value; }
		public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v.value + 1); }
		public static ObscuredInt operator --(ObscuredInt v) { return new ObscuredInt(v.value - 1); }

		public bool Equals(ObscuredInt other) { return value == other.value; }
		public override bool Equals(object obj) { return obj is ObscuredInt o ? value == o.value : obj is int i && value == i; }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
		public string ToString(string format) { return value.ToString(format); }
	}

	public sealed class ObscuredString
	{
		readonly string value;
		ObscuredString(string value) { this.value = value; }

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return value?.value; }

		public override bool Equals(object obj) { return obj is ObscuredString o ? value == o.value : obj is string s && value == s; }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value; }
	}
}
