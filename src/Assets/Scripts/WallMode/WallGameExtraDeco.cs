/*
 * Each frame after updates, starts or stops the sunshine and sunspark particles depending on
 * whether the camera's backward axis, pitched by 50°, lies within effectAngleRange degrees of
 * world up.
 */
using UnityEngine;

public class WallGameExtraDeco : MonoBehaviour
{
    public ParticleSystem sunshine;
    public ParticleSystem sunspark;
    public float effectAngleRange = 45;

    void Start()
    {
    }

    private void LateUpdate()
    {
        float angle = Vector3.Angle(Vector3.up,
            Camera.main.transform.rotation * Quaternion.Euler(50, 0, 0) * -Vector3.forward);

        var playSunshine = angle < effectAngleRange;
        // With downgraded graphics the sunshine keeps its current state and only the spark reacts.
        if (!MainData.settingData.downgradeGraphic)
        {
            if (!sunshine.isPlaying && playSunshine)
            {
                sunshine.Play();
            }
            else if (sunshine.isPlaying && !playSunshine)
            {
                sunshine.Stop();
            }
        }

        if (!sunspark.isPlaying && playSunshine)
        {
            sunspark.Play();
        }
        else if (sunspark.isPlaying && !playSunshine)
        {
            sunspark.Stop();
        }
    }
}
