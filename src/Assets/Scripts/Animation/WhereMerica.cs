/*
 * Builds a crowd of country balls with one America hidden among them and saves a picture of it.
 * Start spreads total random points over the area and pushes close points apart over 30 frames. It
 * then spawns one ball per point with random countries and accessories. After three seconds it
 * saves the camera view, with an icon layer drawn on top, as a 2048 by 2048 PNG. The whole
 * sequence is one coroutine, and OnDrawGizmos outlines the area and points.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class WhereMerica : MonoBehaviour
{
   private RenderTexture texture;
   public Camera cam;
	public CountryBallBackground countrySource;
	public CountryData america;
    public ObjectData waldoHat;
	public RawImage testDisplay;
    public List<CountryData> randomCountrys;
    public Texture2D iconLayer;
    public Shader alphaShader;
    public ObjectData specialHat;
	public Vector2 area = new Vector2(5,5);
	public int total = 1000;
	public int perFrame = 1000;
	public float radius = 12;

    private List<Vector3> pointList = new List<Vector3>();
 IEnumerator Start()
 {
    for (int i = 0; i < total; ++i)
    {
        Vector3 targetPosition  = new Vector3();
        targetPosition.x = Mathf.Lerp(-area.x / 2,area.x / 2, Random.value);
        targetPosition.z = Mathf.Lerp(-area.y / 2,area.y / 2, Random.value);
        pointList.Add(targetPosition);
    }
   
   // Each pass checks every pair, about 500,000 checks for total = 1000, and one pass runs per
   // frame.
   for(int i = 0 ; i < 30; i++){
       for(int j = 0 ; j < total; j++){
           for(int k = j+1; k < total; k++){
            var offset = pointList[j]- pointList[k];
            // offset points from k to j, so the two move apart: points 5 apart become 7 apart.
            // Points can leave the area.
            if(offset.magnitude < radius){
                pointList[j] = pointList[j] + offset * 0.2f;
                pointList[k] = pointList[k] - offset * 0.2f;
            }
           }
       }
       yield return null;
   }
   // From here on the camera renders into this texture, and testDisplay shows it.
   texture = new RenderTexture(2048,2048,8);
   cam.targetTexture = texture;
   testDisplay.texture = texture;
        var csList = new List<CountryBallBackground>();
        var cList = new List<CountryData>();
        if(randomCountrys.Count > 0){
            cList.AddRange(randomCountrys);
        }else{
            cList.AddRange(MainData.countryList);
        }
        var cList2 = new List<CountryData>();
        cList2.AddRange(MainData.countryList);
        // America is taken out of both pools, so only the ball at usaIndex is America.
        cList.Remove(america);
        cList2.Remove(america);
        yield return null;
        int usaIndex = Random.Range(0,total);
        for (int i = 0; i < total; ++i)
        {
            var targetPosition = pointList[i];
            var c = Instantiate(countrySource);
            c.transform.position = transform.TransformPoint(targetPosition);
            c.transform.localEulerAngles = new Vector3(0,Random.Range(-20f,20f),0);
            c.transform.SetParent(transform);
            if(usaIndex == i){
                c.setCountry(america);
                c.setObject(waldoHat);
                c.gameObject.name = "usa";
            }else{
                // 80% of picks come from cList and 20% from the full countryList.
                var country = Random.value < 0.8f? cList[Random.Range(0, cList.Count)]:cList2[Random.Range(0, cList2.Count)];
                c.setCountry(country);
                if(specialHat)c.setObject(specialHat);
                // A decoration and an equipment item are each added independently with a 28%
                // chance.
                if(Random.value >= 0.72f) c.setObject(MainData.decorationList[Random.Range(0, MainData.decorationList.Count)]);
                if(Random.value >= 0.72f) c.setObject(MainData.equipmentList[Random.Range(0, MainData.equipmentList.Count)]);
                
            }
            csList.Add(c);
        }
        yield return new WaitForSeconds(3);
        var map = new Texture2D(2048,2048);
        RenderTexture.active = texture;
        // The icon layer is blended over the camera image before ReadPixels copies it from the
        // active render texture.
        Graphics.Blit(iconLayer,texture,new Material(alphaShader));
        map.ReadPixels(new Rect(0,0,2048,2048),0,0);
        map.Apply();
        RenderTexture.active = null;
        // The path is relative to the process's working directory.
        File.WriteAllBytes("./whereMerica.png",map.EncodeToPNG());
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
        foreach(var p in pointList){
            Gizmos.DrawWireCube(p,Vector3.one);
        }
    }
}
