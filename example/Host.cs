// Does Unity's part for the game over the stand-in: makes the prefabs, builds each level's scene,
// runs the frames with the keys typed as lines `H V J N` and shows what happens as text.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host {
	public static Projectile projectile;

	static GameObject Make(string name, string tag = "Untagged", GameObject parent = null) {
		GameObject g = new GameObject(name) { tag = tag };
		if (parent != null)
			g.transform.parent = parent.transform;
		return g;
	}

	static T Box<T>(GameObject g, float width, float height, float centerY) where T : Collider, new() {
		T c = g.AddComponent<T>();
		c.size = new Vector3(width, height, width);
		c.center = new Vector3(0, centerY, 0);
		return c;
	}

	static AudioClip Clip(string name) {
		return new AudioClip { name = name };
	}

	// Each text is one level; the first frame after this loads level 0.
	public static void Load(params string[] levels) {
		GameObject tile = Make("tile");
		Box<Collider>(tile, 2, 1, -0.5f);

		GameObject block = Make("block", "Block");
		block.AddComponent<Block>();
		block.AddComponent<Rigidbody>();
		Box<Collider>(block, 1.8f, 2.2f, 0);

		GameObject explosion = Make("explosion", "Explosion");

		projectile = Make("projectile", "Projectile").AddComponent<Projectile>();
		projectile.explosion = explosion.transform;
		projectile.speed = 8;
		Box<Collider>(projectile.gameObject, 0.2f, 0.2f, 0).isTrigger = true;

		GameObject robot = Make("robot", "Robot");
		Enemy enemy = robot.AddComponent<Enemy>();
		Box<Collider>(robot, 1.4f, 2, 1);
		GameObject turret = Make("turret", parent: robot);
		turret.transform.localPosition = new Vector3(0, 1, 0);
		enemy.firePoint = Make("firePoint", parent: turret).transform;
		enemy.firePoint.localPosition = new Vector3(0, 0, -1.2f);
		enemy.projectile = projectile;
		enemy.explosion = explosion.transform;
		enemy.sndSource = robot.AddComponent<AudioSource>();
		enemy.sndFire = Clip("fire");
		enemy.sndExplosion = Clip("explosion");
		enemy.moveSpeed = 1.5f;
		enemy.turnSpeed = 2;
		enemy.trackingDistance = 9;
		enemy.stopDistance = 4.5f;
		enemy.turretSpeed = 0.1f;
		enemy.maxAngle = 60;
		enemy.fireRate = 1;

		GameObject player = Make("player", "Player");
		Player p = player.AddComponent<Player>();
		Box<CharacterController>(player, 1, 2, 1);
		p.anims = player.AddComponent<Animation>();
		p.sndSource = player.AddComponent<AudioSource>();
		p.sndJump = Clip("jump");
		p.sndDead = Clip("dead");
		p.sndHit = Clip("hit");
		p.sndDown = Clip("down");
		p.gravity = 20;
		p.accel = 0.2f;
		p.speed = 4;
		p.jumpSpeed = 7;
		p.rotAccel = 0.3f;

		LevelMap map = Make("level", "Level").AddComponent<LevelMap>();
		map.tiles = new[] { tile.transform };
		map.items = new[] { block.transform, robot.transform, player.transform };

		Application.levels.Clear();
		for (int i = 0; i < levels.Length; i++) {
			TextAsset level = new TextAsset { text = levels[i] };
			int n = i + 1;
			Application.levels.Add(() => {
				Console.WriteLine("level " + n + " loads");
				map.levelData = level;
				UnityEngine.Object.Instantiate(map, new Vector3(0, 0, 0), Quaternion.identity);
			});
		}
		Application.LoadLevel(0);
	}

	static string Show(string tag, Func<GameObject, string> line) {
		return string.Concat(GameObject.FindGameObjectsWithTag(tag).Select(g => tag.ToLower() + " " + g.transform.position + line(g) + "\n"));
	}

	public static void Main(string[] args) {
		Load(args.Select(File.ReadAllText).ToArray());
		Scene.Frame();
		int frame = 1;
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] keys = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float h = 0, v = 0;
			int jump = 0, frames = 0;
			if (keys.Length != 4 || !float.TryParse(keys[0], out h) || !float.TryParse(keys[1], out v) || !int.TryParse(keys[2], out jump) || !int.TryParse(keys[3], out frames)
				|| Math.Abs(h) > 1 || Math.Abs(v) > 1 || jump < 0 || jump > 1 || frames < 1) {
				Console.WriteLine("skipped, not `H V J N`: " + line);
				continue;
			}
			Input.axes["Horizontal"] = h;
			Input.axes["Vertical"] = v;
			Input.axes["Jump"] = jump;
			for (int i = 0; i < frames; i++, frame++) {
				Scene.Frame();
				foreach (AudioClip clip in AudioSource.played)
					Console.WriteLine("sound " + clip.name);
				AudioSource.played.Clear();
			}
			Console.Write("frame " + frame + ", level " + (Application.loadedLevel + 1) + "\n"
				+ Show("Player", g => {
					Player p = (Player)g.GetComponent("Player");
					return " " + p.anims.playing + (p.IsDead() ? " dead" : " alive");
				})
				+ Show("Robot", g => {
					Enemy e = (Enemy)g.GetComponent("Enemy");
					Vector3 f = g.transform.rotation * new Vector3(0, 0, 1);
					return " facing " + (Math.Round(Mathf.Atan2(f.x, f.z) * 180 / Math.PI) + 360) % 360 + " " + e.curMode + (e.IsDead() ? " dead" : " alive");
				})
				+ Show("Block", g => "") + Show("Projectile", g => "")
				+ "explosions " + GameObject.FindGameObjectsWithTag("Explosion").Length + "\n");
		}
	}
}
