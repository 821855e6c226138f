/*
 * Runs a monitoring mode that swaps camera shaders, highlights objects in crisis, lowers happiness
 * over time and, on a tap, damages hittables near the tapped point. Activation sets the global
 * textures and replaces the shaders of the main camera and of every camera that renders any layer
 * in layers; deactivation resets the shaders on all cameras. Each frame, objects from
 * GameController.getCrisisList get _MatrixColor set to 1, and objects that left that list since
 * the last frame have their property block cleared. A tap after the cooldown starts a black-out
 * circle, passed to shaders through _BlackOut, whose radius shrinks as blackOutTimer runs down.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InternetMonitoringSystem : PlayerWeapon
{
    public Shader effectShader;
    public Texture effectTexture;
    public Texture letterTexture;
    public LayerMask layers;

    /// <summary>
    /// The xyz components hold the last hit point, and w holds the current black-out radius.
    /// </summary>
    Vector4 hitPosition;

    public float coolDownDuration = 1f;
    public float blackOutDuration = 1f;

    public float blackOutRange;
    public float attackRange;

    /// <summary>
    /// Counts down from coolDownDuration. getProgress turns it into a 0-to-1 readiness value.
    /// </summary>
    float coolDown;
    float blackOutTimer;

    public AudioSource loopSound;
    public AudioClip attackSound;
    /// <summary>
    /// While this holds a source, Update does not restart the loop sound.
    /// </summary>
    AudioSource attackSoundPlay;

    /// <summary>
    /// Objects highlighted in the previous frame. They are compared with the current frame's list
    /// to know which highlights to clear.
    /// </summary>
    List<GameObject> last = new List<GameObject>();

    public float depressPerSecond;

    public DamageData damageHit;

    public override void activite()
    {
        base.activite();

        Shader.SetGlobalTexture("_MatrixTex", effectTexture);
        Shader.SetGlobalTexture("_MatrixTex2", letterTexture);

        foreach (Camera cam in Camera.allCameras)
        {
            // A camera is affected if its culling mask shares at least one bit with layers.
            if ((cam.cullingMask & layers.value) > 0)
                cam.SetReplacementShader(effectShader, "RenderType");
        }
        // The main camera gets the replacement shader even when its mask doesn't overlap layers.
        Camera.main.SetReplacementShader(effectShader, "RenderType");

        if (MusicSoundController.soundVolume > 0f)
        {
            loopSound.volume = MusicSoundController.soundVolume * 0.6f;
            loopSound.Play();
        }
    }

    public override void deactivite()
    {
        base.deactivite();
        Shader.SetGlobalTexture("_MatrixTex", null);
        Shader.SetGlobalTexture("_MatrixTex2", null);

        foreach (Camera cam in Camera.allCameras)
        {
            cam.ResetReplacementShader();
        }

        loopSound.Stop();
    }

    private void Update()
    {
        if (_isActiviated)
        {
            // The drain is scaled by frame time. For example, depressPerSecond 2 over a 0.5-second
            // frame lowers happiness by 1.
            GameController.instance.changeHappiness(-depressPerSecond * Time.deltaTime);

            if (MusicSoundController.soundVolume > 0f && attackSoundPlay == null)
            {
                if(!loopSound.isPlaying)
                {
                    loopSound.Play();
                }
            }

            // One property block is shared by all crisis renderers this frame.
            MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
            materialProperty.SetFloat("_MatrixColor", 1f);

            List<GameObject> now = new List<GameObject>();

            foreach (MonoBehaviour mb in GameController.getCrisisList())
            {
                // The component is lifted to its CountryBallBase ancestor so that every renderer
                // of the ball is marked. If there is no such ancestor, the component itself is
                // used.
                MonoBehaviour parent = mb.GetComponentInParent<CountryBallBase>();

                if(parent == null)
                {
                    parent = mb;
                }

                now.Add(parent.gameObject);

                Renderer[] renderers = parent.GetComponentsInChildren<Renderer>();

                foreach(Renderer renderer in renderers)
                {
                    renderer.SetPropertyBlock(materialProperty);
                }
            }

            foreach(GameObject g in last)
            {
                // The null check skips objects destroyed since the last frame.
                if(g != null && !now.Contains(g))
                {
                    Renderer[] renderers = g.GetComponentsInChildren<Renderer>();

                    foreach (Renderer renderer in renderers)
                    {
                        renderer.SetPropertyBlock(null);
                    }
                }
            }

            last = now;

            // The radius shrinks linearly with the remaining time. For example, blackOutRange 10
            // with 0.25 of 1 second left gives 2.5.
            hitPosition.w = blackOutRange * (blackOutTimer / blackOutDuration);

            Shader.SetGlobalVector("_BlackOut", hitPosition);
        }

        // Both timers count down whether the weapon is active or not.
        if (coolDown > 0)
        {
            coolDown -= Time.deltaTime;
        }

        if(blackOutTimer > 0)
        {
            blackOutTimer -= Time.deltaTime;
        }
    }


    private void OnDestroy()
    {
        Shader.SetGlobalTexture("_MatrixTex", null);
        Shader.SetGlobalTexture("_MatrixTex2", null);
    }

    public override void onEarthTap(BaseEventData baseEvent)
    {
        PointerEventData pointerEvent = baseEvent as PointerEventData;

        // Drags don't fire.
        if (pointerEvent.dragging)
        {
            return;
        }

        // A readiness below 1 means the cooldown is still running, so the tap is refused with the
        // fail sound.
        if (getProgress() < 1f)
        {
            MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap, 1f);
            return;
        }

        if (_isActiviated)
        {
            RaycastHit raycastHit;

            int hit = 0;
            Vector3 hitPoint = Vector3.zero;

            // A hittable on the Objects layer is preferred. Otherwise the tap falls back to the
            // ground point.
            if (raycast(pointerEvent.pressPosition, out raycastHit) && raycastHit.collider.gameObject.layer == LayerMask.NameToLayer("Objects"))
            {
                IHittable hittable = raycastHit.collider.GetComponentInParent(typeof(IHittable)) as IHittable;

                if (hittable != null)
                {
                    hitPoint = raycastHit.point;
                    hit = 1;
                }
            }

            if (hit == 0)
            {
                if (raycastGround(pointerEvent.pressPosition, out raycastHit))
                {
                    hitPoint = raycastHit.point;
                    hit = 1;
                }
            }

            if (hit == 1)
            {
                hitPosition.x = hitPoint.x;
                hitPosition.y = hitPoint.y;
                hitPosition.z = hitPoint.z;
                hitPosition.w = blackOutRange;

                coolDown = coolDownDuration;
                blackOutTimer = blackOutDuration;

                Shader.SetGlobalVector("_BlackOut", hitPosition);

                Collider[] allofColliders = Physics.OverlapSphere(raycastHit.point, attackRange);
                HashSet<IHittable> hittables = new HashSet<IHittable>();

                foreach (Collider c in allofColliders)
                {
                    IHittable hittable = c.GetComponentInParent(typeof(IHittable)) as IHittable;

                    if (hittable != null && hittables.Add(hittable))
                    {
                        // Each target gets its own modified clone of damageHit.
                        DamageData currentDamage = damageHit.clone();
                        GameController.DoDamageModify(this, currentDamage);

                        hittable.damage(currentDamage);
                    }
                }

                // Any attack sound still playing is stopped so that attacks don't overlap.
                if (attackSoundPlay)
                {
                    attackSoundPlay.Stop();
                }

                attackSoundPlay = MusicSoundController.playSound(attackSound, 1f);

                // The loop is stopped here and resumes in Update only once attackSoundPlay is
                // null.
                loopSound.Stop();
            }
        }
    }

    public override float getProgress()
    {
        // For example, coolDownDuration 1 with coolDown 0.25 gives 0.75.
        return 1f - coolDown / coolDownDuration;
    }
}
