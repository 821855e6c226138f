/*
 * Counters of one run, kept in memory only; startNew swaps current for a fresh record with every
 * field zeroed. The ending screen adds each int field, found by reflection, to a saved total under
 * the field's name, so any int field added here gets summed there too.
 */
using System.Collections.Generic;
using UnityEngine;

// The record of one run.
public class TempData {
	public class PlayerDepression {
		public float time;
		public float happiness;
	}

	public static TempData current = new TempData();

	public static void startNew() {
		current = new TempData();
	}

	public int scoreRecord;
	public float timeRecord;
	public float worldPeaceRecord;

	public int crisisFixedRecord;
	public int innocentKillRecord;
	public int coinRecord;
	public int investmentRecord;
	public int emuKillRecord;

	public int tapRecord;
	public int nukeRecord;
	public int nukeHitRecord;
	public int sniperRecord;
	public int droneRecord;
	public int taserRecord;
	public int fireworkRecord;
	public int boomerangRecord;
	public int flamethrowRecord;
	public int tomatoRecord;
	public int troopersRecord;
	public int minigunRecord;
	public int mcFreedomRecord;

	public List<PlayerDepression> playerDepressRecord = new List<PlayerDepression>();

	/// <summary>
	/// Records the value with Time.time, the scaled game time in seconds.
	/// </summary>
	public void recordPlayerDepression(float sin) {
		playerDepressRecord.Add(new PlayerDepression { time = Time.time, happiness = sin });
	}
}
