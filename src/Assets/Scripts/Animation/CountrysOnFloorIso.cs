/*
 * Lays country balls out in a staggered grid over the area rectangle in the local XZ plane. Rows
 * are spread evenly front to back. Even rows hold cols balls centred in equal cells, and odd rows
 * hold cols + 1 balls running edge to edge. Countries are dealt without repeats until the list
 * runs out, then it is refilled. OnDrawGizmos draws the same layout as spheres, so both must
 * change together.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class CountrysOnFloorIso : MonoBehaviour
{
	public CountryBallBackground countrySource;
    public TransformItem[] items;
	public Vector2 area = new Vector2(5,5);
	public int num = 100;
	public float radius = 12;
	public float duration = 2;
    public int rows = 3;
    public int cols = 3;

    void Start()
    {

        var cList = new List<CountryData>();
        cList.AddRange(MainData.countryList);
        for (int i = 0; i < rows; ++i)
        {
            for (int j = 0; j < cols + (i % 2); ++j)
            {
                Vector3 targetPosition  = new Vector3();

                // rows must be at least 2. With rows = 3 and area.y = 6, the rows sit at z = -3, 0
                // and 3.
                targetPosition.z = Mathf.Lerp(-area.y / 2, area.y / 2, i / (rows - 1f));
                // With cols = 3 and area.x = 6, even rows get x = -2, 0, 2 and odd rows get x =
                // -3, -1, 1, 3, so each odd ball sits between two even ones.
                if (i % 2 == 0){
                    targetPosition.x = Mathf.Lerp(-area.x / 2, area.x / 2, (j + .5f) / cols);
                }else{
                    targetPosition.x = Mathf.Lerp(-area.x / 2, area.x / 2, j / (cols* 1f));
                }
                var c = Instantiate(countrySource);
                c.transform.position = transform.TransformPoint(targetPosition);
                c.transform.SetParent(transform);
                int index = Random.Range(0, cList.Count);
                c.setCountry(cList[index]);
                // Removing the pick stops any country repeating until all are used, and the list
                // refills from countryList once empty.
                cList.RemoveAt(index);
                if(cList.Count == 0) cList.AddRange(MainData.countryList);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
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
        for (int i = 0; i < rows; ++i)
        {
            for (int j = 0; j < cols + (i % 2); ++j)
            {
                Vector3 targetPosition  = new Vector3();

                targetPosition.z = Mathf.Lerp(-area.y / 2, area.y / 2, i / (rows - 1f));
                if (i % 2 == 0){
                    targetPosition.x = Mathf.Lerp(-area.x / 2, area.x / 2, (j + .5f) / cols);
                }else{
                    targetPosition.x = Mathf.Lerp(-area.x / 2, area.x / 2, j / (cols* 1f));
                }
                 Gizmos.DrawWireSphere(transform.TransformPoint(targetPosition), 1);
            }
        }
    }
    [System.Serializable]
    public class TransformItem{
        public Transform target;
        public Vector3 startPosition;
        public Vector3 endPosition;
    }
}
