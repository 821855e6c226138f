/*
 * Draws an instanced flat mesh on a ground sphere beneath every enabled ShadowObject each frame.
 * Each instance sits in the object's direction at distance ground, faces outward from the origin,
 * and shrinks as the object rises above the planet radius.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ShadowManager : MonoBehaviour
{
    ParticleSystem particleSys;
    public Mesh starMesh;
    public Material starMaterial;

    public float ground = 68;

    Matrix4x4[] matrices = new Matrix4x4[0];

    public bool test = true;

    void Update()
    {
        // The matrix array is reallocated only when the object count changes.
        if (matrices.Length != ShadowObject.list.Count)
            matrices = new Matrix4x4[ShadowObject.list.Count];
        for (int i = 0; i < ShadowObject.list.Count; i++)
        {
            ShadowObject so = ShadowObject.list[i];
            var tr = so.transform;
            float radius = (tr.position).magnitude - GameController.instance.planet.radius;

            if (test)
            {
                // Scale is divided by 1 plus 4% of the height, so at height 25 it halves and at
                // height 0 it is size times localScale.
                matrices[i] = Matrix4x4.TRS(tr.position.normalized * ground, Quaternion.FromToRotation(Vector3.up, tr.position), so.size * tr.localScale / (1 + radius * 0.04f));
            }
        }
        Graphics.DrawMeshInstanced(starMesh, 0, starMaterial, matrices, matrices.Length, null, ShadowCastingMode.Off, false, this.gameObject.layer, null);
    }
}
