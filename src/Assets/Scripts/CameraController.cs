/*
 * Turns pointer drags into camera orbits around the world origin using one of three schemes chosen
 * by MainData.settingData.controlType. Drag start and end events add and remove PointerEventData
 * in touchList, and Update reads those live events each frame, builds a rotation and accumulates
 * it in positionOrientaiton. Every scheme then sets the pose as that orientation applied to
 * originalPosition and originalRotation, plus a shake offset. A roll sound's volume follows how
 * fast the camera turned this frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {
    /// <summary>
    /// Pointers currently held, in press order; the count picks which branch each scheme's update
    /// takes.
    /// </summary>
    List<PointerEventData> touchList = new List<PointerEventData>();

    public float dragSpeed = 1;

    Vector3 originalPosition;
    /// <summary>
    /// Accumulated orbit rotation; each scheme writes the camera pose as this times the starting
    /// position and rotation.
    /// </summary>
    Quaternion positionOrientaiton;
    Quaternion originalRotation;

    /// <summary>
    /// AxisBased fling in degrees per second: x and y from a ground drag, z for roll; it decays by
    /// 10% per frame once no pointer is held.
    /// </summary>
    Vector3 dragVelocity;

    /// <summary>
    /// Per-frame rotation for PointBased and FixedAxis; after release it keeps easing toward
    /// identity.
    /// </summary>
    Quaternion rotateVelocity = Quaternion.identity;

    float dragTime;
    new Camera camera;

    /// <summary>
    /// Euler offset in degrees added to the camera rotation; Update halves it each frame, so 8
    /// becomes 4, 2, then 1.
    /// </summary>
    public Vector3 shake;

    public float volumeMultiply = 1;
    public AudioSource rollSound;

    public Collider groundCollider;

    /// <summary>
    /// Sound volume read once in Awake and not refreshed by this controller.
    /// </summary>
    float volumeCache;
    /// <summary>
    /// FixedAxis angles in degrees: x is pitch, starting at -90 and clamped to -120..75, and y is
    /// yaw.
    /// </summary>
    Vector3 positionAxis;

    void Awake()
    {
        camera = GetComponent<Camera>();
        volumeCache = MusicSoundController.soundVolume;
        originalPosition = camera.transform.position;
        positionOrientaiton = Quaternion.identity;
        originalRotation = camera.transform.rotation;

        // The roll sound is disabled when sound volume is zero and otherwise starts silent; Update
        // drives its volume.
        rollSound.enabled = volumeCache > 0;
        rollSound.volume = 0;
    }

    void Start()
    {
        if(MainData.settingData.controlType == SettingData.ControlType.FixedAxis)
        {
            positionAxis = new Vector3(-90, 0, 0);
            // Re-expresses the starting pose relative to a -90 degree pitch, so
            // Quaternion.Euler(positionAxis) times originalRotation reproduces the scene rotation
            // exactly. This runs after Awake captured the raw pose.
            originalRotation = Quaternion.Inverse(Quaternion.Euler(positionAxis)) * camera.transform.rotation;
            originalPosition = Quaternion.Inverse(Quaternion.Euler(positionAxis)) * originalPosition;
        }
    }

    public void onEarthDragStart(BaseEventData baseEvent)
    {
        var eventData = baseEvent as PointerEventData;
        // The pointer is registered even while paused; Update clears the list on any paused frame.
        touchList.Add(eventData);
        if (Time.timeScale == 0)
            return;
        
    }
    public void onEarthDrag(BaseEventData baseEvent)
    {
        var eventData = baseEvent as PointerEventData;
        dragTime = Time.realtimeSinceStartup;
        // Zeroing the fling while a drag is under way stops the previous release's AxisBased spin;
        // the drag itself is applied in Update.
        dragVelocity = Vector2.zero;
    }
	/// <summary>
	/// On release in AxisBased mode, turns the last frame's pointer delta into a fling velocity.
	/// Deltas are divided by screen width for resolution independence, then by deltaTime to get
	/// degrees per second: a 20 px delta on a 1000 px screen with dragSpeed 1 over 0.02 s gives 1
	/// degree per second.
	/// </summary>
	public void onEarthDragEnd (BaseEventData baseEvent) {
        PointerEventData eventData = baseEvent as PointerEventData;
        touchList.Remove(eventData);
        if (Time.timeScale == 0)
            return;
        if (MainData.settingData.controlType == SettingData.ControlType.AxisBased)
        {
            RaycastHit hit;
            Quaternion q = Quaternion.identity;

            Ray ray = camera.ScreenPointToRay(eventData.pressPosition);
            // Whether the press started on the ground collider decides the fling: on it, pitch and
            // yaw; off it, roll about z.
            if (raycast(ray, out hit))
            {
                dragVelocity = new Vector3(eventData.delta.x / Screen.width * dragSpeed, 
                    eventData.delta.y / Screen.width * dragSpeed) / Time.deltaTime;
            }
            else
            {
                dragVelocity = new Vector3(0, 0, -eventData.delta.x / Screen.width * dragSpeed / Time.deltaTime);
            }
        }
	}

    /// <summary>
    /// Perpendicular distance from point to the line through origin along direction, which must be
    /// unit length. For origin (0,0,0), direction (1,0,0) and point (3,4,0), alpha is (-3,-4,0);
    /// removing its x part leaves length 4.
    /// </summary>
    public static float GetDistPointToLine(Vector3 origin, Vector3 direction, Vector3 point)
    {
        Vector3 alpha = origin - point;
        return (alpha - Vector3.Dot(alpha, direction) * direction).magnitude;
    }

    void OnDrawGizmosSelected()
    {
        // Same tangent distance and pitch offset as type1GetPosition, drawn here for inspection.
        float d = Mathf.Sqrt(transform.position.magnitude * transform.position.magnitude - 68 * 68);
        float degreeOffset = Mathf.Asin(68f / transform.position.magnitude) / Mathf.PI * 180 - Vector3.Angle(transform.forward, -transform.position);
        Gizmos.DrawWireSphere(transform.position + transform.rotation * Quaternion.Euler(-degreeOffset, 0, 0) * Vector3.forward * d, 2);


        // Projects the viewport point at three-quarter height the same way as the fallback in
        // type1GetPosition; the rotation is changed only to reuse TransformDirection and is
        // restored right after.
        Ray ray = GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.75f, 0));
        var oldRotation = transform.rotation;
        transform.rotation = transform.rotation * Quaternion.Euler(-degreeOffset, 0, 0);
        var tp = transform.InverseTransformDirection(ray.direction);
        Gizmos.DrawWireSphere(ray.origin + transform.TransformDirection(tp / tp.z * d), 2);
        transform.rotation = oldRotation;

        // Outside play mode only the two spheres above are drawn.
        if (!Application.isPlaying)
            return;
        
        // Shows where the current and previous pointer positions land in PointBased mode, using
        // the same hit-or-fallback logic as type1GetPosition.
        if (MainData.settingData.controlType == SettingData.ControlType.PointBased)
        {
            if (touchList.Count == 1)
            {
                var eventData = touchList[0];
                Vector3 position1 = Vector3.zero;
                Vector3 position2 = Vector3.zero;

                RaycastHit hit;
                Ray ray1 = GetComponent<Camera>().ScreenPointToRay(eventData.position);
                if (raycast(ray1, out hit))
                {
                    position1 = hit.point;
                }
                else
                {
                    float d1 = Mathf.Sqrt(transform.position.magnitude * transform.position.magnitude - 68 * 68);
                    float degreeOffset1 = Mathf.Asin(68f / transform.position.magnitude) / Mathf.PI * 180 - Vector3.Angle(transform.forward, -transform.position);
                    
                    var oldRotation1 = transform.rotation;
                    transform.rotation = transform.rotation * Quaternion.Euler(-degreeOffset1, 0, 0);
                    var tp1 = transform.InverseTransformDirection(ray1.direction);
                    position1 = ray1.origin + transform.TransformDirection(tp1 / tp1.z * d1);
                    transform.rotation = oldRotation1;
                }
                Ray ray2 = GetComponent<Camera>().ScreenPointToRay(eventData.position - eventData.delta);
                if (raycast(ray2, out hit))
                {
                    position2 = hit.point;
                }
                else
                {
                    float d2 = Mathf.Sqrt(transform.position.magnitude * transform.position.magnitude - 68 * 68);
                    float degreeOffset2 = Mathf.Asin(68f / transform.position.magnitude) / Mathf.PI * 180 - Vector3.Angle(transform.forward, -transform.position);
                    var oldRotation2 = transform.rotation;
                    transform.rotation = transform.rotation * Quaternion.Euler(-degreeOffset2, 0, 0);
                    var tp2 = transform.InverseTransformDirection(ray2.direction);
                    position2 = ray2.origin + transform.TransformDirection(tp2 / tp2.z * d2);
                    transform.rotation = oldRotation2;
                }
                Gizmos.DrawWireSphere(position1, 1);
                Gizmos.DrawWireSphere(position2, 1);
            }
            else if (touchList.Count == 2)
            {

            }
        }
    }
    void Update()
    {
        if (Time.timeScale == 0)
        {
            // Touches are dropped while paused, so after unpausing only new drag starts count.
            touchList.Clear();
            return;
        }

        // Pose before this frame's update, used below to measure turn speed for the roll sound.
        Quaternion preRotation = transform.rotation;

        if (MainData.settingData.controlType == SettingData.ControlType.AxisBased)
        {
            updateAxisBased();
        }
        else if(MainData.settingData.controlType == SettingData.ControlType.PointBased)
        {
            updatePointBased();
        }
        else if (MainData.settingData.controlType == SettingData.ControlType.FixedAxis)
        {
            updateFixedAxis();
        }

        shake *= 0.5f;

        // Full volume at 90 degrees per second when the multipliers are 1; turning 9 degrees in a
        // 0.05 s frame is 180 degrees per second and gives 2, which the AudioSource clamps to 1.
        rollSound.volume = Quaternion.Angle(preRotation, transform.rotation) / Time.deltaTime / 90 * volumeMultiply * volumeCache;
    }

    void updateAxisBased()
    {
        if (touchList.Count == 1)
        {
            var eventData = touchList[0];

            RaycastHit hit;
            Quaternion q = Quaternion.identity;

            Ray ray = camera.ScreenPointToRay(eventData.pressPosition);
            if(raycast(ray, out hit))
            {
                // A press that started on the ground tilts and turns: vertical delta becomes pitch
                // and horizontal delta becomes yaw, both in screen-width units times dragSpeed.
                // Otherwise the horizontal delta rolls about z.
                q = Quaternion.Euler(eventData.delta.y / Screen.width * dragSpeed,
                    eventData.delta.x / Screen.width * dragSpeed, 0);
            }
            else
            {
                q = Quaternion.Euler(0, 0, -eventData.delta.x / Screen.width * dragSpeed);
            }
            // Right-multiplying applies q in the current orbit frame, so a given drag turns the
            // same way wherever the camera already is.
            positionOrientaiton = positionOrientaiton * q;
            transform.position = positionOrientaiton * originalPosition;
            transform.rotation = positionOrientaiton * originalRotation * Quaternion.Euler(shake);
        }
        else if (touchList.Count == 2)
        {
            var eventData1 = touchList[0];
            var eventData2 = touchList[1];
            
            Vector3 point1 = eventData1.position;
            Vector3 point2 = eventData1.position - eventData1.delta;
            Vector3 point3 = eventData2.position;
            Vector3 point4 = eventData2.position - eventData2.delta;
            // Twist of the line joining the two pointers since last frame; eulerAngles.z is
            // 0..360, so it is mapped to -180..180, with 350 becoming -10.
            float zAngle = Quaternion.FromToRotation(point2 - point4, point1 - point3).eulerAngles.z;
            if (zAngle > 180)
                zAngle -= 360;
            if (zAngle < -180)
                zAngle += 360;

            // The twist axis is the camera's forward tilted 45 degrees about its local x;
            // left-multiplying applies it in world space.
            Quaternion rotateNextFrame = Quaternion.AngleAxis(-zAngle, transform.rotation * Quaternion.Euler(45, 0, 0) * Vector3.forward);
            positionOrientaiton = rotateNextFrame * positionOrientaiton;
            transform.position = positionOrientaiton * originalPosition;
            transform.rotation = positionOrientaiton * originalRotation * Quaternion.Euler(shake);
        }
        else
        {
            Quaternion rot = Quaternion.Euler(
                dragVelocity.y * Time.deltaTime,
                dragVelocity.x * Time.deltaTime,
                dragVelocity.z * Time.deltaTime
                );
            positionOrientaiton = positionOrientaiton * rot;
            transform.position = positionOrientaiton * originalPosition;
            transform.rotation = positionOrientaiton * originalRotation * Quaternion.Euler(shake);
            // The fling fades per frame, not per second; after 10 frames about 35% of it remains.
            dragVelocity *= 0.9f;
        }
    }

    void updatePointBased()
    {
        if(touchList.Count == 1)
        {
            var eventData = touchList[0];

            Vector3 point1 = type1GetPosition(eventData.position);
            Vector3 point2 = type1GetPosition(eventData.position - eventData.delta);

            // The orbit turns by the rotation from the current touch point to the previous one, so
            // the touched surface point moves along with the finger.
            rotateVelocity = Quaternion.FromToRotation(point1, point2);
        }
        else if(touchList.Count == 2)
        {
            var eventData1 = touchList[0];
            var eventData2 = touchList[1];

            Vector3 point11 = type1GetPosition(eventData1.position);
            Vector3 point12 = type1GetPosition(eventData1.position - eventData1.delta);
            Vector3 point21 = type1GetPosition(eventData2.position);
            Vector3 point22 = type1GetPosition(eventData2.position - eventData2.delta);

            // With two pointers, the first finger's drag is combined with the twist of the line
            // between both fingers.
            rotateVelocity = Quaternion.FromToRotation(point11, point12) * Quaternion.FromToRotation(point11 - point21, point12 - point22);
        }
        else
        {
            // Once released, the last rotation eases toward identity, keeping 90% each frame,
            // which gives inertia.
            rotateVelocity = Quaternion.Lerp(Quaternion.identity, rotateVelocity, 0.9f);
        }

        positionOrientaiton =  rotateVelocity * positionOrientaiton;
        transform.position = positionOrientaiton * originalPosition;
        transform.rotation = positionOrientaiton * originalRotation * Quaternion.Euler(shake);
    }
    /// <summary>
    /// Maps each Euler component from 0..360 into -180..180 with one correction, so only inputs
    /// within -540..540 come out in range; 270 becomes -90.
    /// </summary>
    Vector3 signAngle(Vector3 angle)
    {
        if (angle.x > 180)
            angle.x -= 360;
        if (angle.y > 180)
            angle.y -= 360;
        if (angle.z > 180)
            angle.z -= 360;
        if (angle.x < -180)
            angle.x += 360;
        if (angle.y < -180)
            angle.y += 360;
        if (angle.z < -180)
            angle.z += 360;
        return angle;
    }
    void updateFixedAxis()
    {
        if (touchList.Count == 1)
        {
            // Horizontal direction of the current yaw; when the previous touch point lies on its
            // negative side, the pitch change is reversed.
            Vector3 forwardPosition = Quaternion.Euler(0, positionAxis.y, 0) * Vector3.forward;

            var eventData = touchList[0];

            Vector3 point1 = type1GetPosition(eventData.position);
            Vector3 point2 = type1GetPosition(eventData.position - eventData.delta);

            var lookAt1 = Quaternion.LookRotation(point1);
            var lookAt2 = Quaternion.LookRotation(point2);

            // Rotation between the origin's look directions to the two touch points; roll is
            // dropped so only pitch and yaw feed the orbit.
            var lookAtDelta = Quaternion.Inverse(lookAt2) * lookAt1;

            var e = lookAtDelta.eulerAngles;
            e.z = 0;

            if (Vector3.Dot(forwardPosition, point2) < 0)
                e.x *= -1;

            rotateVelocity = Quaternion.Euler(-signAngle(e));
        }
        else
        {
            rotateVelocity = Quaternion.Lerp(Quaternion.identity, rotateVelocity, 0.9f);
        }

        Vector3 rot = signAngle(rotateVelocity.eulerAngles);
        // Pitch accumulates and is clamped to -120..75; yaw wraps with %, which keeps its sign, so
        // -370 becomes -10.
        positionAxis.x += rot.x;
        positionAxis.y = (rot.y + positionAxis.y) % 360;
        positionAxis.x = Mathf.Clamp(positionAxis.x, -120, 75);

        // The orientation is rebuilt from the two angles each frame instead of accumulated, so no
        // roll can build up.
        positionOrientaiton = Quaternion.Euler(positionAxis);
        transform.position = positionOrientaiton * originalPosition;
        transform.rotation = positionOrientaiton * originalRotation * Quaternion.Euler(shake);
    }
    /// <summary>
    /// Returns the ground collider hit under a screen point, or a fallback point. sqrt(|p|²−68²)
    /// and asin(68/|p|) are the tangent length and angular half-size of a radius-68 sphere at the
    /// origin seen from the camera; at distance 100 they are about 73.3 and 42.8 degrees. The
    /// distance must be at least 68 or both become NaN.
    /// </summary>
    Vector3 type1GetPosition(Vector3 screenPosition)
    {
        float d = Mathf.Sqrt(transform.position.magnitude * transform.position.magnitude - 68 * 68);
        float degreeOffset = Mathf.Asin(68f / transform.position.magnitude) / Mathf.PI * 180 - Vector3.Angle(transform.forward, -transform.position);

        Ray ray = camera.ScreenPointToRay(screenPosition);
        RaycastHit hit;
        Vector3 point;
        if (raycast(ray, out hit))
        {
            point = hit.point;
        }
        else
        {
            var oldRotation = transform.rotation;
            // Pitching the camera by the offset points its local z along the tangent; scaling the
            // ray direction so its local z equals d places the point there. This needs a nonzero
            // local z.
            transform.rotation = transform.rotation * Quaternion.Euler(-degreeOffset, 0, 0);
            var tp = transform.InverseTransformDirection(ray.direction);
            point = ray.origin + transform.TransformDirection(tp / tp.z * d);
            transform.rotation = oldRotation;
        }
        return point;
    }
    bool raycast(Ray ray, out RaycastHit hit)
    {
        // Only the assigned groundCollider is tested, up to 9999 units away.
        return groundCollider.Raycast(ray, out hit, 9999);
    }

    public int getTouchCount()
    {
        return touchList.Count;
    }
}
