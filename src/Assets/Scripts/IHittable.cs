/// <summary>
/// Contract for objects that accept DamageData and report a float health rate.
/// </summary>
public interface IHittable {
	void damage(DamageData damageData);
	float getHealthRate();
}
