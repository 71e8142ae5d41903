/// <summary>
/// An Actor that patrols the grid and, when its turret roughly faces the player, turns toward them
/// and then chases or stops to fire. FixedUpdate picks a Mode from distance and turret angle, then
/// runs the inherited action loop through ContinueAction, which calls NextAction when idle. The
/// turret is kept aimed apart from body turns, and shots use a cooldown shared through
/// LevelMap.fireDelay. Die starts the inherited two-second death timer; after it, the base Respawn
/// destroys the object.
/// </summary>
public class Enemy : Actor {
    public enum Mode
    {
        Patrol, TrackPlayer, StopAndShoot
    }

	public float trackingDistance;
	public float stopDistance;
	public float turretSpeed;
	public Mode curMode = Mode.Patrol;
	public float maxAngle;

	private UnityEngine.Vector3 toPlayer;
	private UnityEngine.Transform turretTransform;

	public UnityEngine.Transform firePoint;
	public Projectile projectile;
	public float projectileSpeed;
	public float fireRate;

	public UnityEngine.Transform explosion;

	public UnityEngine.AudioSource sndSource;
	public UnityEngine.AudioClip sndFire;
	public UnityEngine.AudioClip sndExplosion;

	private float fireDelay = 0;
	
	// Use this for initialization
	public void Start () {
		base.Start();

		turretTransform = transform.GetChild(0);
	}

	void FixedUpdate () {
		UnityEngine.Transform playerTransform = UnityEngine.GameObject.FindGameObjectWithTag ("Player").transform;
		Player player = (Player)playerTransform.GetComponent ("Player");

		toPlayer = playerTransform.position - transform.position;
		toPlayer.y = 0;

		// The look rotation uses the negated direction, so the turret's local -z points at the
		// player, the same axis Projectile travels along.
		UnityEngine.Quaternion toPlayerQuat = UnityEngine.Quaternion.LookRotation (-toPlayer.normalized, UnityEngine.Vector3.up);

		curMode = Mode.Patrol;

		// Mode starts as Patrol each step. Within maxAngle and closer than stopDistance gives
		// StopAndShoot even if the player is dead; otherwise a living player within
		// trackingDistance gives TrackPlayer.
		if (UnityEngine.Quaternion.Angle (turretTransform.rotation, toPlayerQuat) < maxAngle) {
			if (toPlayer.magnitude < stopDistance) {
				curMode = Mode.StopAndShoot;		
			}
            else if (player.IsDead() == false && toPlayer.magnitude < trackingDistance) {
				curMode = Mode.TrackPlayer;
			}
		}

		// The turret is a child, so a body turn in ContinueAction would drag it along; its world
		// rotation is saved here and restored below while engaging.
		UnityEngine.Quaternion tmpRot = turretTransform.rotation;

		ContinueAction ();

		if (curMode == Mode.TrackPlayer || curMode == Mode.StopAndShoot) {
			turretTransform.rotation = tmpRot;
		}

        if (IsDead() == false)
        {
            if (curMode == Mode.TrackPlayer || curMode == Mode.StopAndShoot)
            {
                if (toPlayer.magnitude > 0.001)
                {
                    turretTransform.rotation = UnityEngine.Quaternion.Slerp(turretTransform.rotation, toPlayerQuat, turretSpeed);
                }

                // Fire
                if (fireDelay > 0)
                {
                    fireDelay -= UnityEngine.Time.deltaTime;
                }

                if (projectile != null && fireDelay <= 0 && UnityEngine.Quaternion.Angle(turretTransform.rotation, toPlayerQuat) < maxAngle / 3
                    && (player.IsDead() == false))
                {
					sndSource.PlayOneShot(sndFire);
                    UnityEngine.Object.Instantiate(projectile, firePoint.position, firePoint.rotation);

                    // When another enemy fired recently, this one waits the remaining shared delay
                    // or two thirds of its own interval, whichever is longer. With fireRate 2 and
                    // 0.3 s shared left, that is max(0.3, 0.33) = 0.33. Only a shot with no shared
                    // delay pending resets the shared value.
                    if (level.fireDelay > 0)
                    {
                        fireDelay = UnityEngine.Mathf.Max(level.fireDelay, 1 / fireRate * 0.66f);
                    }
                    else
                    {
                        fireDelay = 1 / fireRate;
                        level.fireDelay = fireDelay;
                    }
                }
            }
            else
            {
                turretTransform.localRotation = UnityEngine.Quaternion.Slerp(turretTransform.localRotation, UnityEngine.Quaternion.identity, turretSpeed);
            }
        }
    }

	protected override void NextAction () {
        
		if (curMode == Mode.Patrol) {
			LevelMap.Coord next = cur + GetOffset (curOrientation);

			// The step tile is reserved at once, so no other actor claims it during the walk.
			if (level.IsEmptyTile (next)) {
				curAction = Action.Walk;
				level.SetTileAt (next, 2, 1);
				target = next;
			}
			else {
				bool leftOk = level.IsEmptyTile(cur+GetOffset(TurnLeft(curOrientation)));
				bool rightOk = level.IsEmptyTile(cur+GetOffset(TurnRight(curOrientation)));
				// Blocked ahead: turn toward the one open side; when both or neither side is open,
				// turn left.
				if(leftOk && !rightOk) {
					targetOrientation = TurnLeft(curOrientation);
					curAction = Action.TurnLeft;
				} 
				else if(!leftOk && rightOk) {
					targetOrientation = TurnRight(curOrientation);
					curAction = Action.TurnRight;
				}
				else {
					targetOrientation = TurnLeft(curOrientation);
					curAction = Action.TurnLeft;
				}
			}

			progress = 0;
		} 
		else if (curMode == Mode.TrackPlayer || curMode == Mode.StopAndShoot) {
			Actor.Orientation trackOri;

			// Picks the grid direction on the larger axis of toPlayer; for example, (3, 0, -5)
			// gives Down.
			if(UnityEngine.Mathf.Abs(toPlayer.x) > UnityEngine.Mathf.Abs(toPlayer.z)) {
				if(toPlayer.x > 0) 
					trackOri = Orientation.Right;
				else
					trackOri = Orientation.Left;
			}
			else {
				if(toPlayer.z > 0)
					trackOri = Orientation.Up;
				else
					trackOri = Orientation.Down;
			}

			if(trackOri==TurnLeft(curOrientation)) {
				targetOrientation = trackOri;
				curAction = Action.TurnLeft;
			}
			else if(trackOri==TurnRight(curOrientation)) {
				targetOrientation = trackOri;
				curAction = Action.TurnRight;
			}
			else if(trackOri==curOrientation) {
				// Walk only if in the 'track' mode
				if(curMode==Mode.TrackPlayer) {
					LevelMap.Coord next = cur + GetOffset (curOrientation);
					
					if (level.IsEmptyTile (next)) {
						curAction = Action.Walk;
						level.SetTileAt (next, 2, 1);
						target = next;
					}
					else {
						// Blocked while facing the player: wait a quarter second, then decide
						// again.
						curAction = Action.Wait;
					}
				}
			}
			else {
				// The player is behind, so two left turns reverse the facing.
				targetOrientation = TurnLeft(curOrientation);
				curAction = Action.TurnLeft;
			}

			// In StopAndShoot, when already facing the player, curAction stays Idle, so this runs
			// again on the next step.
			progress = 0;
		}

	}

	public void Die() {
		// Two-second countdown read by ContinueAction; the explosion spawns one unit above the
		// robot.
		dead = 2;
		UnityEngine.Object.Instantiate(explosion, transform.position+new UnityEngine.Vector3(0,1,0), UnityEngine.Quaternion.identity);
		sndSource.PlayOneShot(sndExplosion);
	}
	public void HitByMissile() {
		if (IsDead() == false) {
			Die ();
		}
	}
}
