// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat; the library is not available here): plain
// ObscuredInt, a holder of its int with the implicit conversions, and ObscuredString, only the type the scripts name.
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
	public struct ObscuredInt
	{
		readonly int value;
		ObscuredInt(int value) { this.value = value; }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.value; }

		public override string ToString() { return value.ToString(); }
	}

	public sealed class ObscuredString { }
}
