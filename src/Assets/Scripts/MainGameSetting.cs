/*
 * Holds the main mode's tuning as a ScriptableObject asset: plain fields, curves and numbers set
 * in the editor, which this class never reads or checks.
 */
using UnityEngine;

// The main mode's tuning (Resources "setting/main").
public class MainGameSetting : ScriptableObject {
	public int targetCountryNumber;
	public int instantEndCountryNumber;
	public int lowEndingCountryNumber;
	public float regenerateTimer;
	public float HappinessRecover;
	public int spawnDecoration;
	public int spawnGadget;

	public AnimationCurve learningCurve;
	public float learningCurveDuration;

	public float startSpawnPower;
	public float instantSpawnPowerMultiply;
	public float curveWaves;
	public AnimationCurve spawnTimeCurve;
	public AnimationCurve powerGrowCurce;
	public AnimationCurve restTimeCurve;
}
