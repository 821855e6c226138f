/*
 * Spawns number copies of emuSource as children, scattered over spawnRect on the local XZ plane.
 * Positions come from a System.Random seeded with seed, so the layout repeats each run. Every
 * frame each copy is lifted a random 0–1 unit above its stored spawn position, making the flock
 * jitter. OnDrawGizmos outlines the rect and replays the same seeded sequence with the same
 * formula to box each copy's bounds in the editor.
 */
using System;
using UnityEngine;

public class EmuGroup : MonoBehaviour
{
    public Renderer emuSource;
    public Rect spawnRect;
    public int seed = 1234;
    public int number = 100;
    private System.Random random;
    private Transform[] emuList;
    /// <summary>
    /// Spawn positions are kept separately so Update's vertical offset never accumulates.
    /// </summary>
    private Vector3[] posList;

    void Start()
    {
        Bounds bounds = emuSource.bounds;
        bounds.center -= emuSource.transform.position;
        random = new System.Random(seed);
        emuList = new Transform[number];
        posList = new Vector3[number];
        for (int i = 0; i < number; i++) {
            Transform emu = Instantiate(emuSource).transform;
            emu.parent = transform;
            // Lerp maps each 0–1 sample into the rect: an x range of -10..10 with sample 0.25
            // gives x = -5. The rect's y range supplies local z.
            Vector3 pos = new Vector3(Mathf.Lerp(spawnRect.xMin, spawnRect.xMax, (float)random.NextDouble()), 0, Mathf.Lerp(spawnRect.yMin, spawnRect.yMax, (float)random.NextDouble()));
            emu.localPosition = pos;
            posList[i] = pos;
            emu.transform.localRotation = this.emuSource.transform.localRotation;
            emuList[i] = emu;
        }
    }

    void Update()
    {
        for (int i = 0; i < number; i++) {
            // Uses UnityEngine.Random rather than the seeded generator, so the per-frame heights
            // differ between runs.
            emuList[i].localPosition = posList[i] + new Vector3(0, UnityEngine.Random.value, 0);
        }
    }

    void OnDrawGizmos()
    {
        Vector3 point1 = transform.TransformPoint(new Vector3(spawnRect.xMin, 0, spawnRect.yMin));
        Vector3 point2 = transform.TransformPoint(new Vector3(spawnRect.xMax, 0, spawnRect.yMin));
        Vector3 point3 = transform.TransformPoint(new Vector3(spawnRect.xMax, 0, spawnRect.yMax));
        Vector3 point4 = transform.TransformPoint(new Vector3(spawnRect.xMin, 0, spawnRect.yMax));
        Gizmos.DrawLine(point1, point2);
        Gizmos.DrawLine(point2, point3);
        Gizmos.DrawLine(point3, point4);
        Gizmos.DrawLine(point4, point1);

        if (emuSource) {
            random = new System.Random(seed);
            Bounds bounds = emuSource.bounds;
            // Bounds are made relative to the source's position, then offset by each spawn
            // position to give one box per copy.
            bounds.center -= emuSource.transform.position;
            for (int i = 0; i < number; i++) {
                Vector3 pos = new Vector3(Mathf.Lerp(spawnRect.xMin, spawnRect.xMax, (float)random.NextDouble()), 0, Mathf.Lerp(spawnRect.yMin, spawnRect.yMax, (float)random.NextDouble()));
                Bounds boundsInWorld = bounds;
                boundsInWorld.center += pos;
                // The matrix places each box at its world point with this object's rotation and
                // scale, so the cube is drawn around the local origin.
                Gizmos.matrix = Matrix4x4.TRS(transform.TransformPoint(boundsInWorld.center), transform.rotation,transform.lossyScale);
                Gizmos.DrawWireCube(Vector3.zero, boundsInWorld.size);
            }
        }
    }
}
