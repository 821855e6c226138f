using UnityEngine;
using UnityEngine.Rendering;

public class ShadowManager : MonoBehaviour
{
    ParticleSystem particleSys;
    public Mesh starMesh;
    public Material starMaterial;

    public float ground = 68;

    Matrix4x4[] ma = new Matrix4x4[0];

    public bool test = true;

    void Update()
    {
        if (ma.Length != ShadowObject.list.Count)
            ma = new Matrix4x4[ShadowObject.list.Count];
        for (int i = 0; i < ShadowObject.list.Count; i++)
        {
            ShadowObject so = ShadowObject.list[i];
            var tr = so.transform;
            float radius = (tr.position).magnitude - GameController.instance.planet.radius;

            if (test)
            {
                ma[i] = Matrix4x4.TRS(tr.position.normalized * ground, Quaternion.FromToRotation(Vector3.up, tr.position), so.size * tr.transform.localScale / (1 + radius * 0.04f));
            }
        }
        Graphics.DrawMeshInstanced(starMesh, 0, starMaterial, ma, ma.Length, null, ShadowCastingMode.Off, false, this.gameObject.layer, null);
    }
}
