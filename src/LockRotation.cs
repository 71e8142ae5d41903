using UnityEngine;

public class LockRotation : MonoBehaviour {
	
	private Quaternion rot;
	// Use this for initialization
	void Start () {
		rot = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		// The rotation is reapplied every frame, so any rotation from other scripts or physics is
		// undone.
		transform.rotation = rot;
	}
}
