using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests {
	// Rows of digits separated by '|': layer 0 floor, layer 1 items; layer 2 starts free.
	static string Level(string floor, string items) {
		string[] f = floor.Split('|');
		string Rows(string rows) { return string.Join("\n", rows.Split('|').Select(r => string.Join(" ", r.ToCharArray()))); }
		return f[0].Length + " " + f.Length + " 3\n" + Rows(floor) + "\n\n" + Rows(items) + "\n\n" + Rows(string.Join("|", f.Select(r => new string('0', r.Length)))) + "\n";
	}
	// The robot spins on its own tile, the player out of its sight.
	static readonly string Far = Level("1|0|0|0|0|1", "2|0|0|0|0|3");
	static readonly string Ahead = Level("1|1|1|1|1", "3|0|0|0|2");

	static void Load(params string[] levels) {
		Scene.objects.Clear();
		AudioSource.played.Clear();
		Input.axes.Clear();
		Host.Load(levels);
		Scene.Frame();
		Scene.Frame();
	}
	static void Run(int frames, float h = 0, float v = 0, float jump = 0) {
		Input.axes["Horizontal"] = h;
		Input.axes["Vertical"] = v;
		Input.axes["Jump"] = jump;
		for (int i = 0; i < frames; i++)
			Scene.Frame();
	}
	static void RunUntil(System.Func<bool> done) {
		for (int i = 0; !done(); i++) {
			Assert.True(i < 1000);
			Scene.Frame();
		}
	}
	static GameObject[] All(string tag) { return GameObject.FindGameObjectsWithTag(tag); }
	static LevelMap Map { get { return (LevelMap)All("Level")[0].GetComponent("LevelMap"); } }
	static Player Player { get { return (Player)All("Player")[0].GetComponent("Player"); } }
	static Enemy Robot { get { return (Enemy)All("Robot")[0].GetComponent("Enemy"); } }
	static bool Taken(int x, int y) { return Map.GetTileAt(new LevelMap.Coord(x, y), 2) == 1; }
	static string Sounds { get { return string.Join(" ", AudioSource.played.Select(c => c.name)); } }
	static float FacingX(Component c) { return (c.transform.rotation * new Vector3(0, 0, 1)).x; }
	static void Near(float x, float y, float z, Vector3 p, float within = 0.05f) {
		Assert.True((p - new Vector3(x, y, z)).magnitude < within, p.ToString());
	}
	static void Shoot(float x, float z, float yaw) {
		UnityEngine.Object.Instantiate(Host.projectile, new Vector3(x, 1, z), Quaternion.Euler(0, yaw, 0));
	}
	static T Add<T>() where T : Component, new() {
		GameObject g = new GameObject("thing");
		T c = g.AddComponent<T>();
		return UnityEngine.Object.Instantiate(c, new Vector3(1, 2, 3), Quaternion.identity);
	}

	[Fact]
	public void LevelBuildingPlacesTilesAndItems() {
		Load(Level("101|111", "103|002"));
		Assert.Equal(5, Scene.objects.Count(g => g.name == "tile"));
		Assert.DoesNotContain(Scene.objects, g => g.name == "tile" && g.transform.position.x == 2 && g.transform.position.z == 0);
		Near(0, 1.1f, 0, All("Block")[0].transform.position);
		Near(4, 0, 0, Player.transform.position);
		Near(4, 0, 2, Robot.transform.position);
	}

	[Fact]
	public void ReadLevelSkipsBlankLinesBetweenLayers() {
		Load(Level("11|11", "12|03").Replace("\n\n", "\n\n\n\n"));
		Near(0, 1.1f, 0, All("Block")[0].transform.position);
		Near(2, 0, 2, Player.transform.position);
	}

	[Fact]
	public void RobotsAndBlocksTakeTheirTiles() {
		Load(Level("11|11", "12|30"));
		Assert.True(Taken(0, 0));
		Assert.True(Taken(1, 0));
		Assert.False(Taken(0, 1));
	}

	[Fact]
	public void GridRulesOutsideTheMapAndEmptyTiles() {
		Load(Level("101|111", "000|302"));
		LevelMap map = Map;
		map.SetTileAt(new LevelMap.Coord(-1, 0), 0, 5);
		map.SetTileAt(new LevelMap.Coord(3, 0), 0, 5);
		Assert.Equal(0, map.GetTileAt(new LevelMap.Coord(-1, 0), 0));
		Assert.Equal(1, map.GetTileAt(new LevelMap.Coord(0, 1), 0));
		Assert.Equal(0, map.GetTileAt(new LevelMap.Coord(0, 2), 0));
		Assert.Equal(0, map.GetTileAt(new LevelMap.Coord(0, 0), 3));
		Assert.False(map.IsEmptyTile(new LevelMap.Coord(1, 0)));
		Assert.False(map.IsEmptyTile(new LevelMap.Coord(2, 1)));
		Assert.True(map.IsEmptyTile(new LevelMap.Coord(0, 0)));
	}

	[Fact]
	public void NextLevelLoadsWhenNoRobotIsLeft() {
		Load(Far, Ahead);
		Shoot(0, 3, 0);
		RunUntil(() => Application.loadedLevel == 1);
		Run(2);
		Assert.Equal(Robot.transform.position.z, 8, 1);
	}

	[Fact]
	public void LastLevelLeadsBackToTheFirst() {
		Load(Ahead, Far);
		Application.LoadLevel(1);
		Run(2);
		Shoot(0, 3, 0);
		RunUntil(() => Application.loadedLevel == 0);
	}

	[Fact]
	public void RobotPatrolsTileByTileReservingTheNext() {
		Load(Level("11|11|11", "00|00|23"));
		Assert.True(Taken(0, 1));
		RunUntil(() => Robot.transform.position.z == 2);
		Assert.False(Taken(0, 2));
		Assert.True(Taken(0, 1));
		Assert.Equal(Enemy.Mode.Patrol, Robot.curMode);
	}

	[Theory]
	[InlineData("11", "20", -1)]
	[InlineData("11", "02", 1)]
	[InlineData("10", "20", -1)]
	public void BlockedRobotTurnsLeftOrRightWhenOnlyRightIsFree(string row, string robot, int facingX) {
		Load(Level(row + "|00|00|00|00|01", robot + "|00|00|00|00|03"));
		Run(72);
		Assert.Equal(facingX, FacingX(Robot), 1);
	}

	[Fact]
	public void RobotTracksAndWalksAtThePlayer() {
		Load(Ahead);
		Run(20);
		Assert.Equal(Enemy.Mode.TrackPlayer, Robot.curMode);
		Assert.True(Robot.transform.position.z < 7.9f);
	}

	[Fact]
	public void RobotStandsAndShootsNearThePlayer() {
		Load(Level("1|1|1", "3|0|2"));
		Run(20);
		Assert.Equal(Enemy.Mode.StopAndShoot, Robot.curMode);
		Near(0, 0, 4, Robot.transform.position, 0.001f);
	}

	[Fact]
	public void RobotFiresFromItsFirePoint() {
		Load(Ahead);
		Assert.Equal("fire", Sounds);
		Near(0, 1, 6.8f, All("Projectile")[0].transform.position, 0.2f);
	}

	[Fact]
	public void SharedFireDelaySpacesTwoRobotsShots() {
		Load(Level("11|11|11|11|11", "30|00|00|00|22"));
		Assert.Equal("fire fire", Sounds);
		Assert.True(Map.fireDelay > 0.9f && !Map.fireOk);
		Run(30);
		Assert.Equal("fire fire", Sounds);
		Run(20);
		Assert.True(Map.fireOk);
	}

	[Fact]
	public void HitRobotExplodesThenGoesAndFreesItsTile() {
		Load(Far);
		Shoot(0, 3, 0);
		Run(20);
		Assert.True(Robot.IsDead());
		Assert.Equal("explosion", Sounds);
		Assert.Equal(2, All("Explosion").Length);
		RunUntil(() => All("Robot").Length == 0);
		Assert.False(Taken(0, 0));
	}

	[Fact]
	public void PlayerRunsTurnsAndJumps() {
		Load(Level("111|000|000|000|000|001", "300|000|000|000|000|002"));
		Run(30, 1);
		Assert.True(Player.transform.position.x > 1.5f);
		Assert.Equal("run", Player.anims.playing);
		Assert.Equal(1, FacingX(Player), 1);
		Run(20);
		Assert.Equal("idle", Player.anims.playing);
		Run(5, 0, 0, 1);
		Assert.Equal("jump", Sounds);
		Assert.True(Player.transform.position.y > 0.3f);
	}

	[Fact]
	public void FallingPlayerDiesAndTheLevelReloads() {
		Load(Level("01|00|00|00|00|01", "30|00|00|00|00|02"));
		Run(60);
		Assert.Equal("down", Sounds);
		Assert.Equal("die", Player.anims.playing);
		RunUntil(() => All("Player").Length == 0);
		Run(2);
		Assert.False(Player.IsDead());
		Assert.True(Player.transform.position.y > -1);
	}

	[Fact]
	public void DeadPlayerNeitherMovesJumpsNorIsShotAt() {
		Load(Level("1|1|1", "3|0|2"));
		Run(40);
		Assert.Equal("fire hit dead", Sounds);
		Assert.Equal("die", Player.anims.playing);
		AudioSource.played.Clear();
		Run(60, 1, 1, 1);
		Near(0, 0, 0, Player.transform.position);
		Assert.Equal("", Sounds);
	}

	[Fact]
	public void PushedBlockTakesItsNewTileAndFallsIntoAHole() {
		Load(Level("11011|00000|00000|00000|00000|00001", "31000|00000|00000|00000|00000|00002"));
		RunUntil(() => { Run(1, 1); return Taken(2, 0); });
		Assert.False(Taken(1, 0));
		RunUntil(() => { Run(1, 1); return All("Block")[0].transform.position.y < 1; });
		Run(1);
		RunUntil(() => All("Block").Length == 0);
		Assert.False(Taken(2, 0));
		Assert.False(Player.IsDead());
	}

	[Fact]
	public void ProjectileFliesAlongItsFrontAndExpires() {
		Load(Far);
		Shoot(-10, 10, 0);
		Run(10);
		Near(-10, 1, 8.4f, All("Projectile")[0].transform.position);
		Run(150);
		Assert.Empty(All("Projectile"));
		Assert.Empty(All("Explosion"));
	}

	[Fact]
	public void ProjectilePassesThroughAnotherProjectile() {
		Load(Far);
		Shoot(-10, 4, 0);
		Shoot(-10, 3, 180);
		Run(10);
		Assert.Equal(2, All("Projectile").Length);
		Assert.Empty(All("Explosion"));
	}

	[Fact]
	public void RotateTurnsAboutY() {
		Load(Far);
		Rotate rotate = Add<Rotate>();
		Run(50);
		Assert.Equal(System.Math.Sin(System.Math.PI / 18), FacingX(rotate), 2);
	}

	[Fact]
	public void LockPositionHoldsTheChosenAxes() {
		Load(Far);
		LockPosition lockPosition = Add<LockPosition>();
		lockPosition.lockY = false;
		lockPosition.gameObject.AddComponent<Rigidbody>().velocity = new Vector3(3, 0, 3);
		Run(10);
		Vector3 p = lockPosition.transform.position;
		Assert.True(p.x == 1 && p.z == 3 && p.y < 1.9f);
	}

	[Fact]
	public void LockRotationHoldsItsStartRotation() {
		Load(Far);
		Rotate rotate = Add<Rotate>();
		rotate.gameObject.AddComponent<LockRotation>();
		Run(50);
		Assert.Equal(0, FacingX(rotate), 3);
	}
}
