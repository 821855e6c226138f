/*
 * Draws a smoke trail with a LineRenderer by emitting a point at the object's position every frame
 * and letting each point drift and expire. Points age by deltaTime, are dropped once their
 * lifetime goes below zero, and otherwise move by velocity plus Perlin-noise turbulence.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmokeLine : MonoBehaviour {

	/// <summary>
	/// Lifetime in seconds given to each new point.
	/// </summary>
	public int duration = 1;
	public float turbulence;
	public Vector3 velocity;
	public List<ParticleSystem.Particle> points = new List<ParticleSystem.Particle>();

	// Update is called once per frame
	void Update () {
		LineRenderer line = GetComponent<LineRenderer>();

		points.Add(new ParticleSystem.Particle(){
			position = transform.position,
			velocity = velocity,
			remainingLifetime = duration,
			startLifetime = duration
		});
		for(int a = 0; a < points.Count; a ++){
			ParticleSystem.Particle point = points[a];
			point.remainingLifetime -= Time.deltaTime;
			// Stepping back after removal keeps the loop from skipping the next point.
			if(point.remainingLifetime < 0f){
				points.RemoveAt(a);
				a --;
			} else {
				points[a] = point;
			}
		}
		line.SetVertexCount(points.Count);
		for(int a = 0; a < points.Count; a++){
			ParticleSystem.Particle point = points[a];
			point.position += point.velocity * Time.deltaTime;
			// PerlinNoise returns values around 0 to 1, so the turbulence pushes points mostly
			// toward positive axes.
			point.position += new Vector3(
				Mathf.PerlinNoise(point.position.x, Time.time),
				Mathf.PerlinNoise(point.position.y, Time.time),
				Mathf.PerlinNoise(point.position.z, Time.time)
			) * turbulence * Time.deltaTime;
			// Order is reversed: the oldest point becomes the last vertex and the newest the
			// first.
			line.SetPosition(points.Count - a - 1, point.position);
			points[a] = point;
		}
	}
}
