/*
 * Builds and animates a curved strip mesh that arcs over a sphere around the world origin, from
 * the direction of one normal to another. Callers pass the two directions to updateMesh, which
 * rebuilds the mesh. The strip is cut into segments of about angle degrees each, and its distance
 * from the origin eases from startRadius to endRadius. Update scrolls the material texture over
 * time, so the strip appears to flow.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class LeadingPath : MonoBehaviour
{
    /// <summary>
    /// Created on the first updateMesh call and reused after that; later calls clear it rather than
    /// allocate a new one.
    /// </summary>
    Mesh mesh;

    public Vector2 textureOffset;
    public float angle = 5;
    public float startRadius = 70;
    public float endRadius = 60;
    public float width = 4;
    public float textureScaleMultiply = -0.1f;

    float timer;

    public void updateMesh(Vector3 startNormal, Vector3 endNormal)
    {
        if (mesh == null)
        {
            mesh = new Mesh();
            this.GetComponent<MeshFilter>().sharedMesh = mesh;
        }
        else
        {
            mesh.Clear();
        }

        // For example, normals 23° apart with angle 5 give ceil(4.6) = 5 segments, 12 vertices and
        // 30 triangle indices. Equal normals give 0 segments and an empty mesh.
        int segmentCount = Mathf.CeilToInt(Vector3.Angle(startNormal, endNormal) / angle);

        var startQuat = Quaternion.FromToRotation(Vector3.up, startNormal);
        var endQuat = Quaternion.FromToRotation(Vector3.up, endNormal);

        Vector3[] vertices = new Vector3[(segmentCount + 1) * 2];
        Vector2[] uvs = new Vector2[(segmentCount + 1) * 2];
        int[] triangles = new int[segmentCount * 6];
        
        for (int i = 0; i < segmentCount; i++)
        {
            // Points along the arc come from rotating Vector3.up by interpolated rotations, so
            // they lie on the unit sphere before they are scaled by the radius.
            var start = Quaternion.Lerp(startQuat, endQuat, (float)i / (float)segmentCount);
            var end = Quaternion.Lerp(startQuat, endQuat, (float)(i + 1) / (float)segmentCount);

            var startPosition = start * Vector3.up;
            var endPosition = end * Vector3.up;

            Vector3 normalLine = (endPosition - startPosition).normalized;
            // The cross product of the chord direction with the outward midpoint direction points
            // sideways across the arc, so each vertex pair spans width across the strip.
            Vector3 offset = Vector3.Cross(normalLine, ((startPosition + endPosition) / 2).normalized).normalized * width / 2;

            // The V coordinate is the angle still left to reach the end rotation. With
            // textureScaleMultiply -0.1, 20° left gives v = -2.
            float startAngle = Quaternion.Angle(start, endQuat);
            float endAngle = Quaternion.Angle(end, endQuat);

            float endR = Mathf.Lerp(startRadius, endRadius, (float)(i + 1) / (float)segmentCount);

            // Only the first segment writes the near vertex pair. Each later segment reuses the
            // previous segment's far pair, so neighbouring quads share their edge.
            if (i == 0)
            {
                float startR = Mathf.Lerp(startRadius, endRadius, (float)i / (float)segmentCount);
                vertices[0] = startPosition * startR + offset;
                vertices[1] = startPosition * startR - offset;

                uvs[0] = new Vector2(0, startAngle * textureScaleMultiply);
                uvs[1] = new Vector2(1, startAngle * textureScaleMultiply);
            }

            vertices[i * 2 + 2] = endPosition * endR + offset;
            vertices[i * 2 + 3] = endPosition * endR - offset;

            uvs[i * 2 + 2] = new Vector2(0, endAngle * textureScaleMultiply);
            uvs[i * 2 + 3] = new Vector2(1, endAngle * textureScaleMultiply);

            // Each segment is a quad made of two triangles over its four vertices.
            triangles[i * 6] = i * 2;
            triangles[i * 6 + 1] = i * 2 + 2;
            triangles[i * 6 + 2] = i * 2 + 3;

            triangles[i * 6 + 3] = i * 2;
            triangles[i * 6 + 4] = i * 2 + 3;
            triangles[i * 6 + 5] = i * 2 + 1;
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    void Update()
    {
        timer += Time.deltaTime;
        // Offset grows with total elapsed time, so the scroll speed is textureOffset units per
        // second.
        this.GetComponent<Renderer>().material.mainTextureOffset = textureOffset * timer;
    }
}
