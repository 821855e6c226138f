/*
 * Emits coins continuously. Each frame adds spawnPerSecond times the frame time to a counter and
 * spawns one coin per whole unit at a random point of the spawnArea rectangle in the local XZ
 * plane. Each coin slides linearly up to local height distance over lifespan seconds and is
 * destroyed then. OnDrawGizmos outlines the rectangle.
 */
using UnityEngine;
using DG.Tweening;
public class CoinsBackground : MonoBehaviour
{
    public GameObject coinSource;
    public Vector2 spawnArea = new Vector2(5,5);
    public float lifespan = 3;
    public float distance = 5;
    public float spawnPerSecond = 30;
    float timer = 0;
    public bool adjustRotation = false;
    public Vector3 rotation;

    void Start(){

    }

    void Update()
    {
        // At 30 per second and 60 frames per second this adds 0.5 a frame, so a coin spawns every
        // second frame, and the leftover fraction carries over.
        timer += Time.deltaTime * spawnPerSecond;
        while(timer > 1){
            timer--;
            var obj = Instantiate(coinSource);
            Vector3 targetPosition  = new Vector3();
            targetPosition.x = Mathf.Lerp(-spawnArea.x / 2,spawnArea.x / 2, Random.value);
            targetPosition.z = Mathf.Lerp(-spawnArea.y / 2,spawnArea.y / 2, Random.value);
            obj.transform.position = transform.TransformPoint(targetPosition);
            targetPosition.y = distance;
            obj.transform.DOMove(transform.TransformPoint(targetPosition),lifespan).SetEase(Ease.Linear);
            if (adjustRotation)
            {
                // The offset is applied on top of this object's own rotation.
                obj.transform.rotation = transform.rotation * Quaternion.Euler(rotation);
            }
            Destroy(obj,lifespan);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-spawnArea.x, 0,  spawnArea.y)/2), 
        transform.TransformPoint(new Vector3( spawnArea.x,0,  spawnArea.y)/2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3( spawnArea.x, 0, spawnArea.y)/2), 
        transform.TransformPoint(new Vector3( spawnArea.x, 0, -spawnArea.y)/2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3( spawnArea.x, 0, -spawnArea.y)/2), 
        transform.TransformPoint(new Vector3(-spawnArea.x,0, -spawnArea.y)/2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-spawnArea.x,0, -spawnArea.y)/2), 
                        transform.TransformPoint(new Vector3(-spawnArea.x, 0,  spawnArea.y)/2));
    }
}
