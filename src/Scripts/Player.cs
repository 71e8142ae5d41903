/// <summary>
/// Drives the player through a CharacterController each physics step. It reads input, blends
/// horizontal velocity, applies gravity and jumps, turns toward the movement direction and plays
/// the run or idle animation. Falling below y -10 or losing its last life starts a two-second death
/// timer, during which input is ignored; when it ends, the current scene reloads. It also shoves
/// non-kinematic rigidbodies it runs into.
/// </summary>
public class Player : UnityEngine.MonoBehaviour {
	public float gravity;
	public float accel;
	public float speed;	
	public float jumpSpeed;
	public float rotAccel;
	
	public UnityEngine.Animation anims;
	
	private UnityEngine.Vector3 velocity;
    private UnityEngine.Vector3 respawnPos;

    private int life = 1;

	public UnityEngine.AudioSource sndSource;
	public UnityEngine.AudioClip sndJump;
	public UnityEngine.AudioClip sndDead;
	public UnityEngine.AudioClip sndHit;
	public UnityEngine.AudioClip sndDown;
    protected float dead = 0.0f;

	public void Start () {
        respawnPos = transform.position;
    }

	void FixedUpdate () {
        if (dead > 0)
        {
            dead = UnityEngine.Mathf.Max(0, dead - UnityEngine.Time.deltaTime);
            if (dead == 0)
            {
                Respawn();
            }
        }

		// Input is zeroed while dying, so the body slows and stops instead of steering.
		UnityEngine.Vector3 moveDir = IsDead () ? new UnityEngine.Vector3 (0, 0, 0) : new UnityEngine.Vector3 (UnityEngine.Input.GetAxis ("Horizontal"), 0, UnityEngine.Input.GetAxis ("Vertical"));

		if (moveDir.magnitude > 1)
			moveDir.Normalize ();
		
		UnityEngine.CharacterController cc = (UnityEngine.CharacterController)GetComponent ("CharacterController");
		
        if (cc.isGrounded)
        {
            velocity.y = 0;

            if (UnityEngine.Input.GetButton("Jump") && !IsDead())
            {
                velocity.y = jumpSpeed;
                sndSource.PlayOneShot(sndJump);
            }

        }

        // accel is a per-step blend toward the target speed. With accel 0.2, speed 5, the stick at
        // 1 and x-velocity 0, this gives 1, then 1.8 on the next step.
        velocity.x = (accel * moveDir.x * speed + (1 - accel) * velocity.x);
        velocity.y -= gravity * UnityEngine.Time.deltaTime;
        velocity.z = (accel * moveDir.z * speed + (1 - accel) * velocity.z);

        cc.Move(velocity * UnityEngine.Time.deltaTime);


        if (moveDir.magnitude > 0.1f)
        {
            // Atan2(x, z) gives the yaw of the input direction; pushing right (x 1, z 0) gives 90
            // degrees.
            float angle = UnityEngine.Mathf.Rad2Deg * UnityEngine.Mathf.Atan2(moveDir.x, moveDir.z);
            transform.rotation = UnityEngine.Quaternion.Slerp(transform.rotation, UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0, angle, 0)), rotAccel);
        }


        if (transform.position.y < -10 && IsDead() == false)
        {
			sndSource.PlayOneShot(sndDown);
            Die();
        }


        if (IsDead() == false)
        {
            if (moveDir.magnitude > 0.3f)
            {
                anims.CrossFade("run");
            }
            else
            {
                anims.CrossFade("idle");
            }
        }
	}

    protected void Respawn() {
        transform.position = respawnPos;
        transform.rotation = UnityEngine.Quaternion.identity;
        // Respawn reloads the current scene, so the level and enemies reset too.
        UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
    }
    public void Die() {
        // Only the first Die starts the timer and animation; calls made while dying change
        // nothing.
        if (dead == 0)
        {
            anims.CrossFade("die");
            dead = 2;
        }
    }

    public void HitByMissile() {
        sndSource.PlayOneShot(sndHit);
        // life starts at 1, so the first hit is fatal; the hit sound plays on every hit, but the
        // death sound plays only once.
        life--;
        if (life <= 0) {
            if(IsDead()==false)
                sndSource.PlayOneShot(sndDead);
            Die();
        }
    }

    public bool IsDead() {
        return dead > 0;
    }

    private float pushPower = 1.0f;
    public void OnControllerColliderHit(UnityEngine.ControllerColliderHit hit)
    {
        // Push speed scales with the player's whole velocity magnitude, vertical part included.
        UnityEngine.Rigidbody body = hit.collider.attachedRigidbody;
        // no rigidbody
        if (body == null || body.isKinematic)
            return;


        // We dont want to push objects below us
        if (hit.moveDirection.y < -0.3)
            return;

        // Calculate push direction from move direction, we only push objects to the sides
        // never up and down
        UnityEngine.Vector3 pushDir = new UnityEngine.Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

        // Apply the push
        body.velocity = pushDir * pushPower * velocity.magnitude;
    }
}
