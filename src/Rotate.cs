using UnityEngine;

public class Rotate : MonoBehaviour {

	public float speed=10;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Scaled by deltaTime, so speed is in degrees per second around local Y.
		transform.Rotate (new Vector3 (0, speed * Time.deltaTime, 0));
	}
}
