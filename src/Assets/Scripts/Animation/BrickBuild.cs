/*
 * Builds a brick wall that drops into place. Start makes two colour variants of the source brick's
 * material and lays a col by row grid over the spawnArea rectangle in the object's local XY plane,
 * with odd rows shifted half a column. Each copy starts startHeight above its spot and tweens down
 * after a staggered delay. OnDrawGizmos repeats the layout maths, so any change must be made in
 * both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class BrickBuild : MonoBehaviour
{
    public Color mainColor = Color.white;
    public Color rareColor = Color.white;
    public Renderer brickSource;

    private Material mainMaterial;
    private Material rareMaterial;

    public int col = 5;
    public int row = 5;

    public Rect spawnArea;
    public float startHeight = 50;
    public float tweenDuration = 0.5f;
    public Vector2 timeDelay = new Vector2(0.1f,1);
    IEnumerator Start()
    {

        // Both materials are made once and shared through sharedMaterial by every spawned brick.
        mainMaterial = new Material(brickSource.material);
        rareMaterial = new Material(brickSource.material);

        mainMaterial.color = mainColor;
        rareMaterial.color = rareColor;

        yield return null;
        var p1 = transform.TransformPoint(new Vector3(spawnArea.xMin, spawnArea.yMin));
        var p2 = transform.TransformPoint(new Vector3(spawnArea.xMax, spawnArea.yMin));
        var p3 = transform.TransformPoint(new Vector3(spawnArea.xMax, spawnArea.yMax));
        var p4 = transform.TransformPoint(new Vector3(spawnArea.xMin, spawnArea.yMax));
        for (int i = 0; i < col; i++)
        {
            for (int a = 0; a < row; a++)
            {
                var c = Instantiate(brickSource);
                // About 80% of bricks get mainColor and 20% get rareColor.
                c.sharedMaterial = Random.value < 0.8f? mainMaterial:rareMaterial;
                // t1 and t2 run from 0 to 1, so col and row must be at least 2. With col = 5, i =
                // 2 gives t1 = 0.5.
                float t1 = i / (col - 1f);
                float t2 = a / (row - 1f);
                // With col = 5 the column spacing is a quarter of p1 to p2, so odd rows shift an
                // eighth and their last brick sits past the right edge.
                Vector3 offsetX = (p2 - p1) * (1f / (col - 1)) * (a % 2) / 2f;
                var currentPoint = Vector3.Lerp(Vector3.Lerp(p1, p2, t1), Vector3.Lerp(p4, p3, t1), t2) + offsetX;
                c.transform.position = currentPoint + new Vector3(0,startHeight,0);
                // With timeDelay (0.1, 1), brick i = 2, a = 3 waits 0.2 + 3 + 1 = 4.2 seconds.
                c.transform.DOMove(currentPoint, tweenDuration).SetDelay(i * timeDelay.x + a * timeDelay.y + 1);
            }
        }
    }

    void OnDrawGizmos()
    {
        var p1 = transform.TransformPoint(new Vector3(spawnArea.xMin, spawnArea.yMin));
        var p2 = transform.TransformPoint(new Vector3(spawnArea.xMax, spawnArea.yMin));
        var p3 = transform.TransformPoint(new Vector3(spawnArea.xMax, spawnArea.yMax));
        var p4 = transform.TransformPoint(new Vector3(spawnArea.xMin, spawnArea.yMax));
        Gizmos.DrawLine(p1, p2);
        Gizmos.DrawLine(p2, p3);
        Gizmos.DrawLine(p3, p4);
        Gizmos.DrawLine(p4, p1);
        for (int i = 0; i < col; i++)
        {
            for (int a = 0; a < row; a++)
            {
                float t1 = i / (col - 1f);
                float t2 = a / (row - 1f);
                Vector3 offsetX = (p2 - p1) * (1f / (col - 1)) * (a % 2) / 2f;
                var lerpPoint = Vector3.Lerp(Vector3.Lerp(p1, p2, t1), Vector3.Lerp(p4, p3, t1), t2) + offsetX;
                Gizmos.DrawWireCube(lerpPoint, Vector3.one * 0.1f);
            }
        }
    }
}
