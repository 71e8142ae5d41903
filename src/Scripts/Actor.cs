/// <summary>
/// Base for actors that move across the LevelMap grid one tile at a time. A subclass calls
/// ContinueAction every step. It runs the current walk, turn or wait until progress reaches 1, then
/// goes back to Idle, and the subclass's NextAction picks the next move. Taken tiles are marked in
/// level layer 2 (1 taken, 0 free), and a walking actor holds both its start and target tile until
/// the step ends. Setting dead above zero starts a countdown in seconds; when it runs out, the held
/// tiles are freed and Respawn runs.
/// </summary>
public abstract class Actor : UnityEngine.MonoBehaviour {
    protected LevelMap level;
    protected Action curAction, prevAction;
    protected LevelMap.Coord target, cur, prev;
    /// <summary>
    /// progress goes from 0 to 1 over one action; progressSpeed is its rate per second and ramps up
    /// by the accel fields.
    /// </summary>
    protected float progress, progressSpeed;
    protected Orientation curOrientation;
    protected Orientation targetOrientation;
    protected Orientation prevOrientation;
    /// <summary>
    /// Seconds left before Respawn; zero means alive.
    /// </summary>
    protected float dead=0.0f;

    protected enum Action {
        Idle, Walk, TurnLeft, TurnRight, Wait
    }

    protected enum Orientation {
        Down,Right,Up,Left
    }

    protected abstract void NextAction ();
  	public float moveSpeed = 0.5f;
  	public float moveAccel = 1.0f;
   	public float turnSpeed = 0.5f;
  	public float turnAccel = 1.0f;

	// Use this for initialization
	public void Start () {
		level = (LevelMap)UnityEngine.GameObject.FindGameObjectWithTag ("Level").
			GetComponent ("LevelMap");
		InitPos ();
	}

    public void InitPos () {
		// Rounds the world position to the nearest tile: x 3.1 with tileWidth 2 gives 1.55 + 0.5,
		// cut to tile 2. World z maps to grid y.
		cur.x = (int)(transform.position.x / level.tileWidth + 0.5f);
    	prev.x = cur.x;
		cur.y = (int)(transform.position.z / level.tileWidth + 0.5f);
    	prev.y = cur.y;

		// Marks the starting tile as taken, so IsEmptyTile reports it as blocked to everyone else.
		level.SetTileAt (cur, 2, 1);
    	curAction = Action.Idle;
    	prevAction = Action.Idle;
		curOrientation = Orientation.Down;
		prevOrientation = Orientation.Down;
		targetOrientation = Orientation.Down;
	}

	protected void ContinueAction () {
        if (dead > 0) {
            dead = UnityEngine.Mathf.Max (0, dead - UnityEngine.Time.deltaTime);
            if (dead == 0) {
                // A walk in progress had also reserved its target tile, so that tile must be freed
                // as well.
                if (curAction == Action.Walk) {
                    level.SetTileAt(target, 2, 0);
                }
                level.SetTileAt(cur, 2, 0);
                Respawn();
            }
        }
		else {
			switch (curAction) {
			case Action.Walk:
				ContinueWalk(); break;
			case Action.TurnLeft:
				case Action.TurnRight:
				ContinueTurn(); break;
			case Action.Wait:
				ContinueWait(); break;

			}

			// Checked after the switch, so an action that finishes this step hands over to
			// NextAction in the same step.
			if (curAction == Action.Idle) {
				NextAction ();
			}
		}
		
	}

	private void ContinueWalk() {
		UnityEngine.Vector3 pos1 = new UnityEngine.Vector3 (cur.x * level.tileWidth, 0, cur.y * level.tileWidth);
		UnityEngine.Vector3 pos2 = new UnityEngine.Vector3 (target.x * level.tileWidth, 0, target.y * level.tileWidth);

		// Speed ramps up by moveAccel per second to moveSpeed, but a walk that follows a walk
		// starts at full rate; at 0.5, a tile takes two seconds.
		if(progressSpeed<moveSpeed) {
			progressSpeed = UnityEngine.Mathf.Min(moveSpeed,progressSpeed + moveAccel * UnityEngine.Time.deltaTime);
			if(prevAction==curAction) {
				progressSpeed = moveSpeed; // Can immediately speed up if we're already moving
			}
		}
		
		progress += UnityEngine.Time.deltaTime * progressSpeed;

		if (progress < 1) {
			transform.position = UnityEngine.Vector3.Lerp (pos1, pos2, progress);	
		}
		else {
			transform.position = pos2;
			// Only the tile being left is freed; the target was reserved when the walk began and
			// stays taken as the new cur.
			level.SetTileAt(cur,2,0);
			prev = cur;
			cur = target;
			
			prevAction = curAction;
			curAction = Action.Idle;
			progress = 0;
			progressSpeed = 0;
		}

	}

	private void ContinueTurn() {
		UnityEngine.Quaternion rot1 = UnityEngine.Quaternion.Euler (0, GetAngle(curOrientation), 0);
		UnityEngine.Quaternion rot2 = UnityEngine.Quaternion.Euler (0, GetAngle(targetOrientation), 0);

		if(progressSpeed<turnSpeed) {
			progressSpeed = UnityEngine.Mathf.Min(turnSpeed,progressSpeed + turnAccel * UnityEngine.Time.deltaTime);
			if(prevAction==curAction) {
				progressSpeed = turnSpeed; // Can immediately speed up if we're already turning
			}
		}
		
		progress += UnityEngine.Time.deltaTime * progressSpeed;
		
		if (progress < 1) {
			transform.rotation = UnityEngine.Quaternion.Slerp (rot1, rot2, progress);	
		}
		else {
			transform.rotation = rot2;

			prevOrientation = curOrientation;
			curOrientation = targetOrientation;
			
			prevAction = curAction;
			curAction = Action.Idle;
			progress = 0;
			progressSpeed = 0;
		}
		
	}

	private void ContinueWait() {
		// A fixed rate of 4 per second, so a wait lasts a quarter second whatever progressSpeed
		// is.
		progress += UnityEngine.Time.deltaTime * 4;

		if (progress < 1) {
			// Do nothing
		}
		else{
			prevAction = curAction;
			curAction = Action.Idle;
			progress = 0;
			progressSpeed = 0;
		}
	}

	/// <summary>
	/// Yaw in degrees for each orientation; each left turn lowers it by 90, wrapping (Down 0, Right
	/// 270, Up 180, Left 90).
	/// </summary>
	protected float GetAngle(Orientation ori) {
		switch (ori) {
		case Orientation.Down:
			return 0;
		case Orientation.Right:
			return 270;
		case Orientation.Up:
			return 180;
		case Orientation.Left:
			return 90;
		}
		
		return 0;
	}
	
	protected Orientation TurnLeft(Orientation ori) {
		switch (ori) {
		case Orientation.Down:
			return Orientation.Right;
		case Orientation.Right:
			return Orientation.Up;
		case Orientation.Up:
			return Orientation.Left;
		case Orientation.Left:
			return Orientation.Down;
		}
		
		return Orientation.Right;
	}
	
	protected Orientation TurnRight(Orientation ori) {
		switch (ori) {
		case Orientation.Down:
			return Orientation.Left;
		case Orientation.Right:
			return Orientation.Down;
		case Orientation.Up:
			return Orientation.Right;
		case Orientation.Left:
			return Orientation.Up;
		}
		
		return Orientation.Left;
	}

	protected LevelMap.Coord GetOffset(Orientation ori) {
		switch (ori) {
		case Orientation.Down:
			return new LevelMap.Coord(0,-1);
		case Orientation.Right:
			return new LevelMap.Coord(1,0);
		case Orientation.Up:
			return new LevelMap.Coord(0,1);
		case Orientation.Left:
			return new LevelMap.Coord(-1,0);
		}
		
		return new LevelMap.Coord (0, -1);
	}

    protected virtual void Respawn() {
        UnityEngine.Object.Destroy (this.gameObject);
    }

    public bool IsDead() {
        return dead > 0;
    }
}
