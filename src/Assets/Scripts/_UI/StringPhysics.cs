using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class StringPhysics : MonoBehaviour {

	public Transform[] joints;
	public Dictionary<Transform, JointData> jointsData;
	[Range(0f, 5f)]
	public float damping = 0.5f;

	public class JointData {
		public Vector3 originalPosition;
		public float originalDistance;
		public Quaternion originalRotation;
		public Vector3 lastPosition;
		public Quaternion lastRotation;
	}

	private bool firstFrame;

	void Awake(){
		jointsData = new Dictionary<Transform, JointData>();
		foreach(var j in joints){
			jointsData.Add(j, new JointData() {
				originalPosition = j.localPosition,
				originalRotation = j.localRotation,
				originalDistance = Vector3.Distance(j.position, j.parent.position)
			});
		}
	}
	void OnEnable(){
		firstFrame = true;
	}
	// Update is called once per frame
	void Update () {
		if (firstFrame){
			foreach(var pair in jointsData){
				var j = pair.Key;
				var d = pair.Value;
				d.lastPosition = j.position;
				d.lastRotation = j.rotation;
			}
			firstFrame = false;
		}
	}
	void LateUpdate(){
		if(!firstFrame){
			var pow = 1f - Mathf.Pow(Mathf.Pow(0.1f, damping), Time.deltaTime);
			foreach(var pair in jointsData){
				var j = pair.Key;
				var d = pair.Value;
				j.position = Vector3.MoveTowards(j.parent.position, d.lastPosition, d.originalDistance);
				j.localPosition = Vector3.Lerp(j.localPosition, d.originalPosition, pow);
				j.rotation = Quaternion.Lerp(d.lastRotation, j.parent.rotation * d.originalRotation, pow);
				d.lastPosition = j.position;
				d.lastRotation = j.rotation;
			}
		}
	}
}
