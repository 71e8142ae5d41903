/*
 * Loads a grid level from a text asset into a flat int array. It spawns floor tiles from layer 0
 * and items from layer 1, and answers tile queries; actors use layer 2 to mark taken tiles. Each
 * frame it counts down the fire cooldown that enemies share. Once no Robot-tagged object remains
 * while the player lives, it loads the next scene, wrapping to scene 0 after the last.
 */
using System;
using System.IO;

public class LevelMap : UnityEngine.MonoBehaviour {
	public UnityEngine.TextAsset levelData;
	
	public UnityEngine.Transform[] tiles;
	public UnityEngine.Transform[] items;
	
	public struct Coord {
		public int x,y;
		public Coord(int _x, int _y) {
			x = _x;
			y = _y;
		}
		public static Coord operator +(Coord a, Coord b) {
			return new Coord(a.x+b.x, a.y+b.y);
		}
		public static bool operator ==(Coord a, Coord b) {
			return a.x==b.x && a.y==b.y;
		}
		public static bool operator !=(Coord a, Coord b) {
			return a.x!=b.x || a.y!=b.y;
		}
	}
	
	int width, height, layers;
	int[] data;

    public float fireDelay = 0;
    public bool fireOk = true;

	public float tileWidth = 2;
	// Use this for initialization
	void Start () {
		readLevel (levelData.text);
		createLevel ();
		createItems ();
	}
	
	/// <summary>
	/// Expects a header line "width height layers", then, for each layer, height lines of width
	/// whitespace-separated ints; empty lines are skipped. Cell (x, y) of layer l sits at
	/// l*width*height + y*width + x, so with width 10 and height 8, cell (3, 2) of layer 2 is index
	/// 183.
	/// </summary>
	private void readLevel(string levelTxt) {
		StringReader levelReader = new StringReader (levelTxt);
		string line;
		
		line = levelReader.ReadLine (); 
		string[] splits = line.Split ();
		
		width = Int32.Parse (splits [0]);
		height = Int32.Parse (splits [1]);
		layers = Int32.Parse (splits [2]);
		
		data = new int[width * height * layers];
		
		for (int l=0; l<layers; l++) {
			for (int y=0; y<height; y++) {
				do {
					line = levelReader.ReadLine ();
				} while (line=="");
				
				splits = line.Split ();
				
				for(int x=0;x<width;x++) {
					data[l*width*height + y * width + x] = Int32.Parse(splits[x]);
				}
			}
		}
	}
	
	private void createLevel() {
		for (int dy=0;dy<height;dy++) {
			for(int dx=0;dx<width;dx++) {
				int tile = data[dy*width+dx];
				// Value n spawns prefab tiles[n-1]; 0 leaves the cell empty.
				if (tile>0) {
					UnityEngine.Object.Instantiate(tiles[tile-1], new UnityEngine.Vector3(dx*tileWidth, 0, dy*tileWidth), UnityEngine.Quaternion.identity);						
				}
			}
		}
	}
	
	private void createItems() {
		for (int dy=0;dy<height;dy++) {
			for(int dx=0;dx<width;dx++) {
				int item = data[width*height+dy*width+dx];
				if (item>0) {
					// Item 1 is raised to height 1.1; all others sit at 0.
					UnityEngine.Object.Instantiate(items[item-1], new UnityEngine.Vector3(dx*tileWidth, item==1 ? 1.1f : 0, dy*tileWidth), UnityEngine.Quaternion.identity);
				}
			}
		}
	}
	
	public int GetTileAt(Coord c, int layer) {
		// Off-grid cells or a bad layer read as 0, so IsEmptyTile sees no floor there and actors
		// never step off the map.
		if (c.x < 0 || c.y < 0 || c.x >= width || c.y >= height || layer < 0 || layer >= layers) {
			return 0;
		}
		
		return data [layer * width * height + c.y * width + c.x];
	}
	
	public void SetTileAt(Coord c, int layer, int newValue) {
		// Writes outside the grid are ignored.
		if (c.x < 0 || c.y < 0 || c.x >= width || c.y >= height || layer < 0 || layer >= layers) {
			return;
		}
		
		data [layer * width * height + c.y * width + c.x] = newValue;
	}
	
	public bool IsEmptyTile(Coord c) {
		// Walkable means a floor tile exists and no actor or block holds the cell.
		return (GetTileAt (c, 0) > 0 && GetTileAt (c, 2) == 0);
	}
	
	// Update is called once per frame
	void Update () {
        if (fireDelay > 0)
        {
            fireOk = false;

            fireDelay = UnityEngine.Mathf.Max(0, fireDelay - UnityEngine.Time.deltaTime);
            if (fireDelay == 0)
            {
                fireOk = true;
            }
        }

        UnityEngine.GameObject[] enemies = UnityEngine.GameObject.FindGameObjectsWithTag("Robot");

        Player p = (Player)UnityEngine.GameObject.FindGameObjectWithTag("Player").GetComponent("Player");

        // A dying enemy's object stays until its death timer destroys it, so the level advances
        // only after the last one is gone.
        if (enemies.Length == 0 && p.IsDead() == false)
        {
            if (UnityEngine.Application.loadedLevel < UnityEngine.Application.levelCount - 1)
            {
                UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel + 1);
            }
            else
            {
                UnityEngine.Application.LoadLevel(0);
            }
        }
	}
}
