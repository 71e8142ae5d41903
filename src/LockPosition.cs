using UnityEngine;

public class LockPosition : MonoBehaviour {
		
	public bool lockX = true;
	public bool lockY = true;
	public bool lockZ = true;
		
	private Vector3 pos;
    // Use this for initialization
	void Start () {
        pos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        // Locked axes snap back to the position taken in Start each frame, and unlocked axes keep
        // their current value.
        transform.position = new Vector3(
            lockX ? pos.x : transform.position.x,
            lockY ? pos.y : transform.position.y,
            lockZ ? pos.z : transform.position.z
        );
	}
}
