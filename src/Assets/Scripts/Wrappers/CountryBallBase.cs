/*
 * Base for the country ball character. It finds the named joint children, stores their rest pose,
 * and rebuilds the ball's look from its country and equipped items. init runs once, from Awake or
 * earlier when a subclass calls it. It clones the first shared material, so flag and face changes
 * stay off the shared asset, and records the local transforms of the joint objects for resetPose.
 * setCountry, setObject and removeObject change state and then call updateDisplay. updateDisplay
 * destroys the models and extra materials it spawned before, then recreates them from decoration
 * (or the country's mustEquip) and toolInHand.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0649
[SelectionBase]
public class CountryBallBase : MonoBehaviour
{
	public enum Joint
	{
		HandRight,
		HandLeft,
		Bottom,
		Center,
		Top,
		Left,
		Right,
		Front,
		Back,
		None,
	}

	public class RandomChoice
	{
		public string name;
		public float permission;
		public float weight;
		public object data;
	}

	public class TransformData
	{
		public Vector3 position;
		public Vector3 scale;
		public Quaternion rotation;
	}

	protected Transform jointBottom;
	protected Transform jointCenter;
	protected Transform jointTop;
	protected Transform jointLeft;
	protected Transform jointRight;
	protected Transform jointFront;
	protected Transform jointBack;
	protected Transform jointHandLeft;
	protected Transform jointHandRight;
	public SkinnedMeshRenderer renderer;
	protected Material flagMaterial;
	protected Material facialMaterial;
	protected Texture defaultFace;
	protected CountryData data;
	protected ObjectData decoration;
	protected ObjectData toolInHand;
	protected bool isInited;
	/// <summary>
	/// Rest pose of the joint transforms only, keyed by transform and read back by resetPose.
	/// </summary>
	protected Dictionary<Transform, TransformData> transformList = new Dictionary<Transform, TransformData>();
	/// <summary>
	/// Spawned models and cloned materials are owned here and destroyed on every updateDisplay.
	/// </summary>
	protected List<GameObject> extras = new List<GameObject>();
	protected List<Material> additionMaterials = new List<Material>();

	public bool devMarker;
	
	protected virtual void Awake()
	{
		init();
	}

	protected virtual void init()
	{
		if (isInited)
			return;
		isInited = true;

		var materials = renderer.sharedMaterials;
		// Only slot 0 is cloned. updateDisplay later replaces the whole material array, with this
		// clone first.
		flagMaterial = Instantiate<Material>(materials[0]);
		// The default face comes from the material when its shader exposes _FaceTex.
		if (flagMaterial.HasProperty("_FaceTex"))
			defaultFace = flagMaterial.GetTexture("_FaceTex");

		//Find all transform based on their name.
		
		var children = GetComponentsInChildren<Transform>();
		foreach (var child in children)
		{
			// GetComponentsInChildren includes the root itself, which is skipped.
			if (child == transform)
				continue;
			
			var isCommonComponent = false;
			switch (child.name)
			{
				case "bottom":
					jointBottom = child;
					break;
				case "center":
					jointCenter = child;
					break;
				case "top":
					jointTop = child;
					break;
				case "left":
					jointLeft = child;
					break;
				case "right":
					jointRight = child;
					break;
				case "front":
					jointFront = child;
					break;
				case "back":
					jointBack = child;
					break;
				
				case "virtualHandL":
					jointHandLeft = child;
					break;
				case "virtualHandR":
					jointHandRight = child;
					break;
				default:
					isCommonComponent = true;
					break;
			}

			// Only the named joints get a rest pose. If two children share a joint name, the field
			// keeps the later one, but both poses are recorded.
			if (isCommonComponent)
				continue;
			
			transformList.Add(child, new TransformData
			{
				position = child.localPosition,
				scale = child.localScale,
				rotation = child.localRotation,
			});
		}
	}

	public Transform getJoint(Joint joint)
	{
		// Joint.None and unmatched values return the root. A joint whose child was not found
		// returns null.
		Transform go = transform;
		switch (joint)
		{
			case Joint.HandRight:
				go = jointHandRight;
				break;
			case Joint.HandLeft:
				go = jointHandLeft;
				break;
			case Joint.Bottom:
				go = jointBottom;
				break;
			case Joint.Center:
				go = jointCenter;
				break;
			case Joint.Top:
				go = jointTop;
				break;
			case Joint.Left:
				go = jointLeft;
				break;
			case Joint.Right:
				go = jointRight;
				break;
			case Joint.Front:
				go = jointFront;
				break;
			case Joint.Back:
				go = jointBack;
				break;
			default:
				break;
		}
		return go;
	}

	/// <summary>
	/// Returns the play character to its default posture
	/// </summary>
	public virtual void resetPose()
	{
		foreach (var pair in transformList)
		{
			pair.Key.localPosition = pair.Value.position;
			pair.Key.localScale = pair.Value.scale;
			pair.Key.localRotation = pair.Value.rotation;
		}
		setFace();
	}

	/// <summary>
	/// Sets the color of the play character.
	/// </summary>
	/// <param name="data">The character's color data.</param>
	public virtual void setCountry(CountryData data)
	{
		this.data = data;
		// Before init the data is only stored, and the visuals are applied once init has run and a
		// later call refreshes them.
		if (flagMaterial == null)
			return;
		flagMaterial.mainTexture = data.getTexture();
		if (data.bodyMesh)
			renderer.sharedMesh = data.bodyMesh;
		// This overwrites any previous scale: 1 for regular countries, 0.6 for micronations.
		transform.localScale = Vector3.one * (!data.micronation ? 1 : 0.6f);
		updateDisplay();
	}

	public CountryData getCountry()
	{
		return data;
	}

	public virtual void setObject(ObjectData data)
	{
		if (data == null)
			return;

		// A Full item takes both slots. Equipping a Decoration or Tool over a Full item removes
		// it: with a Full item worn, setObject(tool) leaves decoration null and toolInHand set to
		// the tool. A None item only drops a worn Full item and is not stored.
		if (data.objectType == ObjectData.ObjectType.Full)
		{
			decoration = data;
			toolInHand = null;
		}
		else if (decoration && decoration.objectType == ObjectData.ObjectType.Full)
		{
			decoration = null;
		}

		if (data.objectType == ObjectData.ObjectType.Decoration)
			decoration = data;
		else if (data.objectType == ObjectData.ObjectType.Tool)
			toolInHand = data;
		updateDisplay();
	}

	public virtual void removeObject()
	{
		decoration = null;
		toolInHand = null;
		updateDisplay();
	}

	public virtual void removeObject(ObjectData.ObjectType objectType)
	{
		// A worn Full item is dropped whatever type is passed.
		if (decoration && decoration.objectType == ObjectData.ObjectType.Full)
		{
			decoration = null;
		}

		if (objectType == ObjectData.ObjectType.Decoration)
			decoration = null;
		else if (objectType == ObjectData.ObjectType.Tool)
			toolInHand = null;
		updateDisplay();
	}

	protected virtual Material CreatAdditionMaterial(Texture2D texture)
	{
		// The material is loaded and cloned on each call and tracked, so the next updateDisplay
		// destroys it.
		Material material = Instantiate<Material>(
			Resources.Load<Material>("Material/FaceAddition")
		);
		material.mainTexture = texture;
		additionMaterials.Add(material);
		return material;
	}

	/// <summary>
	/// Update display based on state.
	/// </summary>
	public virtual void updateDisplay()
	{
		// Nothing is drawn until init has cloned the flag material.
		if (flagMaterial == null)
			return;

		foreach (var extra in extras)
		{
			// The model is detached first because Destroy is deferred to the end of the frame,
			// which would otherwise leave it under the joint until then.
			extra.transform.parent = null;
			Destroy(extra);
		}
		extras.Clear();
		foreach (var material in additionMaterials)
			Destroy(material);
		additionMaterials.Clear();

		var materials = new List<Material>();
		materials.Add(flagMaterial);

		// Cleared when a shown item brings its own texture. If a decoration without a texture
		// hides mustEquip, mustEquip's texture is still added at the end.
		var overrideBodyMaterial = true;
		// The decoration slot shows the country's mustEquip when no decoration is set.
		foreach (var objectData in new ObjectData[] { decoration ? decoration : (data ? data.mustEquip : null), toolInHand })
		{
			if (objectData == null)
				continue;

			if (objectData.additionalTexture)
			{
				materials.Add(CreatAdditionMaterial(objectData.additionalTexture));
				overrideBodyMaterial = false;
			}

			foreach (var addition in objectData.additions)
			{
				var joint = getJoint(addition.joint);
				// Additions on joints this model lacks are skipped.
				if (joint)
				{
					var newObject = Instantiate(addition.model);
					newObject.transform.parent = joint;

					ObjectData.CountryAdjust countryAdjust = null;
					if (addition.adjusts != null && addition.adjusts.Length > 0)
					{
						try
						{
							// An override applies only to the exact country asset. On an exception
							// the ball and the item are logged, and the default placement is used.
							countryAdjust = System.Array.Find(addition.adjusts, a => a != null && a.country == data);
						}
						catch
						{
							print(this);
							print(objectData + "\n" + addition);
						}
					}
					if (countryAdjust != null)
					{
						newObject.transform.localPosition = countryAdjust.position;
						newObject.transform.localEulerAngles = countryAdjust.rotation;
						// The model's own scale is multiplied per axis, so (1,2,1) by
						// (0.5,0.5,0.5) gives (0.5,1,0.5).
						Vector3 scale = addition.model.transform.localScale;
						scale.Scale(countryAdjust.scale);
						newObject.transform.localScale = scale;
					}
					else
					{
						newObject.transform.localPosition = addition.position;
						newObject.transform.localEulerAngles = addition.rotation;
						newObject.transform.localScale = addition.model.transform.localScale;
					}

					extras.Add(newObject);
				}
			}
		}

		if (overrideBodyMaterial && data && data.mustEquip && data.mustEquip.additionalTexture)
		{
			materials.Add(CreatAdditionMaterial(data.mustEquip.additionalTexture));
		}

		// The flag material stays at index 0, followed by the addition materials in the order they
		// were added.
		renderer.sharedMaterials = materials.ToArray();
	}

	public Material getFlagMaterial()
	{
		return flagMaterial;
	}

	/// <summary>
	/// Sets the face texture.
	/// </summary>
	/// <param name="texture">Texture.</param>
	public virtual void setFace(Texture texture = null)
	{
		// Null means the default face, which is how resetPose and OnDisable restore it.
		if (texture == null)
			texture = defaultFace;
		if (flagMaterial)
			flagMaterial.SetTexture("_FaceTex", texture);
	}
}
