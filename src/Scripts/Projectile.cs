/// <summary>
/// Moves along its local -z at speed units per second and destroys itself after timeToLive seconds.
/// On any trigger except another projectile, it calls HitByMissile on a Player- or Robot-tagged
/// object it touched, spawns an explosion and destroys itself.
/// </summary>
public class Projectile : UnityEngine.MonoBehaviour {
	public UnityEngine.Transform explosion;
	
	public float timeToLive = 3;
	private float ttl;
	public float speed = 2;
	// Use this for initialization
	void Start () {
		ttl = timeToLive;
	}
	
	// Update is called once per frame
	void Update () {
		ttl -= UnityEngine.Time.deltaTime;
		if (ttl <= 0) {
			UnityEngine.Object.Destroy(gameObject);
		} 
		else {
			transform.position+=(transform.TransformDirection (new UnityEngine.Vector3 (0, 0, -speed) * UnityEngine.Time.deltaTime));
		}
	}
	void OnTriggerEnter(UnityEngine.Collider other) {
		if (other.tag == "Player") {
			Player o = (Player)other.GetComponent("Player");
			o.HitByMissile();
		}
		if (other.tag == "Robot") {
			Enemy o = (Enemy)other.GetComponent("Enemy");
			o.HitByMissile();
		}
		
		if (other.tag != "Projectile") {
			UnityEngine.Object.Instantiate(explosion, transform.position, UnityEngine.Quaternion.identity);
			UnityEngine.Object.Destroy (gameObject);
		}
	}
}
