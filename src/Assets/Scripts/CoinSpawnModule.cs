/*
 * Spawns a coin on a fixed timer at a random point 3 units beyond the planet radius from the
 * origin, or a piggy instead with chance piggyChance. Start picks the prefabs: the defaults,
 * unless a date set's window holds the current local time, in which case the last such set in
 * dateSets wins. Update then counts time and calls spawn with those prefabs.
 */
using UnityEngine;

public class CoinSpawnModule : MonoBehaviour
{
    [System.Serializable]
    public class DateSet
    {
        public string name;
        public string specialTag;
        public string startTime;
        public string endTime;

        public GameObject coinSource;
        public GameObject piggySource;
    }

    public GameObject coinSource;
    public GameObject piggySource;
    public GameObject chinaCoinSource;
    public GameObject syceeSource;

    public DateSet[] dateSets;

    public float coinTime = 1;

    protected float coinTimer;

    [Range(0f, 1f)]
    public float piggyChance = 0.08f;

    GameObject activeCoinSource, activePiggySource;

    private void Start()
    {
        activeCoinSource = coinSource;
        activePiggySource = piggySource;

        foreach (var item in dateSets)
        {
            System.DateTime now = System.DateTime.Now;

            System.DateTime start;
            System.DateTime end;

            // Each window ends at the last second of its end day, one second before the day after
            // endTime begins.
            if (item.specialTag == "ChineseNewYear")
            {
                start = System.DateTime.Parse(item.startTime);
                var endDay = System.DateTime.Parse(item.endTime);
                var nextDayOfEnd = endDay.AddDays(1);
                end = nextDayOfEnd.AddSeconds(-1);
            }
            else
            {
                start = System.DateTime.Parse(item.startTime);
                var endDay = System.DateTime.Parse(item.endTime);
                var nextDayOfEnd = endDay.AddDays(1);
                end = nextDayOfEnd.AddSeconds(-1);
            }

            // An end before start means the window wraps past the new year, so end moves one year
            // later.
            if (end < start)
            {
                end = end.AddYears(1);
            }

            bool isTime = false;
            if (start < now && now < end)
            {
                isTime = true;
            }
            else
            {
                // For a wrapped window, a time early in the year lies before start, so it is
                // tested again one year later.
                now = now.AddYears(1);
                if (start < now && now < end)
                {
                    isTime = true;
                }
            }

            if (isTime)
            {
                activeCoinSource = item.coinSource;
                activePiggySource = item.piggySource;
            }
        }
    }

    void Update()
    {
        if (coinTime > 0)
        {
            coinTimer += Time.deltaTime;
            if (coinTimer > coinTime)
            {
                // Subtracting coinTime keeps the leftover time, so spawns stay on schedule; at
                // most one spawn happens per frame, and a coinTime of zero or less stops spawning.
                coinTimer -= coinTime;

                spawn(activeCoinSource, activePiggySource);
            }
        }
    }

    public void spawn(GameObject coinSrc, GameObject bigSrc)
    {
        if (Random.value < piggyChance)
        {
            GameObject coin = Instantiate(bigSrc);

            coin.transform.rotation = Random.rotation;
            coin.transform.position = coin.transform.up * (GameController.instance.planet.radius + 3);
        }
        else
        {
            GameObject coin = Instantiate(coinSrc);

            coin.transform.rotation = Random.rotation;
            coin.transform.position = coin.transform.up * (GameController.instance.planet.radius + 3);
        }
    }
}
