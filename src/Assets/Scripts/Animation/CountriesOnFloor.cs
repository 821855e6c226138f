/*
 * Scatters num country balls over the area rectangle in the local XZ plane, keeping them radius
 * apart where possible, parents them here and gives each a random country. Start then launches
 * startAnimation, which moves the listed items from their start to their end positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class CountriesOnFloor : MonoBehaviour
{
	public CountryBallBackground countrySource;
    public TransformItem[] items;
	public Vector2 area = new Vector2(5,5);
	public int num = 100;
	public float radius = 12;
	public float duration = 2;

    void Start()
    {
        var csList = new List<CountryBallBackground>();
        var cList = new List<CountryData>();
        // Both country lists are merged, and picks may repeat.
        cList.AddRange(MainData.countryList);
        cList.AddRange(MainData.countryExtraList);
        for (int i = 0; i < num; ++i)
        {
            Vector3 targetPosition  = new Vector3();
            // Up to 100 random candidates are tried against every ball placed so far. If all fail,
            // the last candidate is used and may overlap.
            for (int tries = 0; tries < 100; ++tries)
            {
                targetPosition.x = Mathf.Lerp(-area.x / 2,area.x / 2, Random.value);
                targetPosition.z = Mathf.Lerp(-area.y / 2,area.y / 2, Random.value);
                bool needRetry = false;
                foreach (var item in csList)
                {
                    // Distance is measured in world space, so radius is in world units.
                    if (Vector3.Distance(transform.TransformPoint(targetPosition),item.transform.position) < radius) {
                        needRetry = true;
                        break;
                    }
                }
                if (!needRetry)
                {
                    break;
                }
            }
            var c = Instantiate(countrySource);
            c.transform.position = transform.TransformPoint(targetPosition);
            // This is set before parenting. SetParent keeps the world pose by default, so the ±20
            // degree yaw holds in world space.
            c.transform.localEulerAngles = new Vector3(0,Random.Range(-20f,20f),0);
            c.transform.SetParent(transform);
            c.setCountry(cList[Random.Range(0, cList.Count)]);
            csList.Add(c);
        }
        // The string must match the coroutine's method name.
        StartCoroutine("startAnimation");
    }

   /// <summary>
   /// Items snap to startPosition, wait one second, then ease with OutCirc to endPosition over
   /// duration, using world positions.
   /// </summary>
   IEnumerator startAnimation()
    {
        foreach(var item in items){
            item.target.position = item.startPosition;
        }
        yield return new WaitForSeconds(1);
        foreach(var item in items){
            item.target.DOMove(item.endPosition,duration).SetEase(Ease.OutCirc);
        }
    }



    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-area.x, 0,  area.y)/2), 
        transform.TransformPoint(new Vector3( area.x,0,  area.y)/2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3( area.x, 0, area.y)/2), 
        transform.TransformPoint(new Vector3( area.x, 0, -area.y)/2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3( area.x, 0, -area.y)/2), 
        transform.TransformPoint(new Vector3(-area.x,0, -area.y)/2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-area.x,0, -area.y)/2), 
                        transform.TransformPoint(new Vector3(-area.x, 0,  area.y)/2));
    }
    [System.Serializable]
    public class TransformItem{
        public Transform target;
        public Vector3 startPosition;
        public Vector3 endPosition;
    }
}
