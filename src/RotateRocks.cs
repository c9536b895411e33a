/*
 * Spins the object about its own up axis, through its render bounds' centre, at speed degrees per
 * second.
 */
using UnityEngine;

public class RotateRocks : MonoBehaviour 
{
	public float speed;
	Renderer renderer; 

	private void Start()
	{
		renderer = transform.GetComponent<Renderer>(); 

	}

	void Update () 
	{
		

		transform.RotateAround(renderer.bounds.center , transform.up, Time.deltaTime * speed);
	}

}
