/// <summary>
/// Keeps a block's tile in level layer 2 marked as taken. At start it claims the tile under it.
/// Each frame, while its height stays within 0.5 of the starting height, it moves the claim to
/// whichever tile it now rounds to and frees the old one. While its height is off, the old claim
/// stays. Below y -20 the object is destroyed and its tile freed.
/// </summary>
public class Block : UnityEngine.MonoBehaviour {
	private bool occupyTile = false;
	private LevelMap.Coord cur;
	private LevelMap level;
	
	private float normalHeight;
	
	// Use this for initialization
	void Start () {
		level = (LevelMap)UnityEngine.GameObject.FindGameObjectWithTag ("Level").GetComponent ("LevelMap");
		InitPos ();	
	}

	public void InitPos () {
		cur.x = (int)(transform.position.x / level.tileWidth + 0.5f);
		cur.y = (int)(transform.position.z / level.tileWidth + 0.5f);
		
		level.SetTileAt (cur, 2, 1);
		occupyTile = true;

		normalHeight = transform.position.y;
	}

	// Update is called once per frame
	void Update () {
        if (transform.position.y < -20)
            Destroy();

		LevelMap.Coord block = new LevelMap.Coord();
		
		block.x = (int)(transform.position.x / level.tileWidth + 0.5f);
		block.y = (int)(transform.position.z / level.tileWidth + 0.5f);

		if (UnityEngine.Mathf.Abs (transform.position.y - normalHeight) < 0.5f) {
			if (block != cur || occupyTile == false) {
				if (occupyTile)
					level.SetTileAt (cur, 2, 0);
				cur = block;
				level.SetTileAt (cur, 2, 1);
			}
		}
	}

    private void Destroy() {
        UnityEngine.Object.DestroyObject(gameObject);
        if(occupyTile)
			level.SetTileAt (cur, 2, 0);
    }
}
