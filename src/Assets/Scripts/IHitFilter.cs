/// <summary>
/// Contract taking one DamageData and returning the DamageData to use instead.
/// </summary>
public interface IHitFilter {
	DamageData processDamage(DamageData damageData);
}
