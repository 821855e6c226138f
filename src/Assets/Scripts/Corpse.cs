/*
 * Builds a random pile of remains and later removes it. Start hides the three templates, then
 * shows either the skeleton, or the skull plus zero or one bone, or one or two bones only, with
 * cloned bones scattered inside a circle of radius. initWithCountry places the pile on the planet
 * surface at a CountryBall and swaps materials for one country. After a randomised lifespan,
 * Update destroys the pile once it sits far enough behind the planet centre as seen from the
 * camera.
 */
using UnityEngine;

public class Corpse : MonoBehaviour {
	public GameObject boneSource;
	public GameObject skullSource;
	public GameObject skeletonSource;
	public float radius = 4;
	public float lifespan = 15;
	private float timer;

	public CountryData mexicoData;
	public Material mexicoMaterial;

	// Use this for initialization
	void Start () {
		boneSource.SetActive(false);
		skullSource.SetActive(false);
		skeletonSource.SetActive(false);
		int howManyBones = 0;

		int skeletonOrSkull = UnityEngine.Random.Range(0, 3);//0はskeleton、1はskull、他はboneのみ
		if(skeletonOrSkull == 0) {
			skeletonSource.SetActive(true);
			skeletonSource.transform.localRotation = UnityEngine.Random.rotation;
		} else if(skeletonOrSkull == 1) {
			howManyBones = UnityEngine.Random.Range(0, 2);
			skullSource.SetActive(true);
			skullSource.transform.localEulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
		} else {
			// The integer Range excludes its upper bound, so this gives 1 or 2 bones and the skull
			// branch gives 0 or 1.
			howManyBones = UnityEngine.Random.Range(1, 3);
		}

		//bone
		for(int i = 0; i < howManyBones; i++) {
			var gg = Instantiate(boneSource);
			// The clone copies the hidden template, so it has to be shown again.
			gg.SetActive(true);

			gg.transform.parent = transform;

			var rr = UnityEngine.Random.insideUnitCircle;
			// Maps a random point in the unit circle onto the XZ plane, scaled by radius around
			// the template's position.
			gg.transform.localPosition = boneSource.transform.localPosition + new Vector3(rr.x, 0, rr.y) * radius;
			gg.transform.localEulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
		}

		// Adds up to 50% to the lifespan; 15 gives 15 to 22.5 seconds.
		timer = lifespan * (UnityEngine.Random.Range(1f, 1.5f));
	}

	public void initWithCountry(CountryBall country) {
		if(mexicoData == country.getCountry()) {
			var renderers = GetComponentsInChildren<Renderer>();
			foreach(var r in renderers) r.sharedMaterial = mexicoMaterial;
		}
		// Projects the country's position onto the sphere of the planet radius.
		transform.position = country.transform.position.normalized * GameController.instance.planet.radius;
		transform.rotation = country.transform.rotation;
	}

	// Update is called once per frame
	void Update () {
		timer -= Time.deltaTime;

		if(timer < 0) {
			var ppos = Camera.main.transform.InverseTransformPoint(transform.position);
			var pp2 = Camera.main.transform.InverseTransformPoint(Vector3.zero);

			// Compares camera-space depth with the planet centre's; removal waits until the pile
			// is more than 0.32 radius beyond the centre.
			if(ppos.z - pp2.z > GameController.instance.planet.radius*0.32f) {
				Destroy(gameObject);
			}
		}
	}

	private void OnDrawGizmos() {
		// Draws a 12-segment circle showing the bone scatter radius.
		for(int i=0;i<12;i++) {
			
			Gizmos.DrawLine(transform.TransformPoint(Quaternion.Euler(0, i / 12f * 360, 0)*new Vector3(0, 0, radius)), 
				transform.TransformPoint(Quaternion.Euler(0, (i+1) / 12f * 360, 0) * new Vector3(0, 0, radius)));
		}
	}
}
