/*
 * Spark minions crawl along the castle's surfaces. GenerateConfigurationSpace builds one static
 * path graph from the castle tiles, and every instance shares it. The graph has straight floor,
 * ceiling and wall segments plus quarter-circle corners, with each segment linked forward to the
 * nearest segment in its next tile and back again. An instance plays "settle", then takes its
 * tile's floor segment from startMap and advances along linked segments at speed, moving linearly
 * and rotating on corners. It reverses halfway along a segment whose next floor is not in play. A
 * touched character that can be shocked takes damage, and the minion explodes when hitsLeft runs
 * out.
 */
using UnityEngine;
using System.Collections.Generic;

public class SparkMinion : MonoBehaviour
{

	/*---------------+
	| Stochaseditons |
	+---------------*/

	public float speed = 1f;
	private float dir = 1f;
	public int hitsLeft = 1;
	private float damage = 40;



	/*------------------+
	| Floor-Space Transitions |
	+------------------*/

	private enum Rot : byte {N = 0, E, S, W}

	/// <summary>
	/// This is the slice of parts that belongs to one tile. Each tile's parts are appended one
	/// after another, so index plus count covers them all.
	/// </summary>
	private struct ICP
	{
		public int index;
		public int count;

		public ICP(int index)
		{
			this.index = index;
			this.count = 0;
		}

	}

	/// <summary>
	/// Travel runs from origin to dest over length. nextIndex first holds a castle tile index and
	/// is later replaced by a part index. lastIndex is filled by the back-link pass.
	/// </summary>
	private struct SpacePart
	{
		public Vector3 origin;
		public Vector3 dest;
		public float length;
		public int nextIndex;
		public int lastIndex;
		public Rot rotation;
		public Rot rotation2;
		public bool rotational;
		public byte floorNext;
		public byte floorLast;
	}

	/// <summary>
	/// These maps are indexed [space, floor]. startMap holds the index of each tile's floor (height
	/// 0) segment.
	/// </summary>
	private static ICP[,] partsMap = new ICP[Castle.spaces, Castle.floors];
	private static List<SpacePart> parts = new List<SpacePart>();
	private static int[,] startMap = new int[Castle.spaces, Castle.floors];

	/// <summary>
	/// The array is indexed by Rot value: N, E, S, W.
	/// </summary>
	private static readonly Quaternion[] rotations = new Quaternion[]{
		Quaternion.Euler(0,180,90), Quaternion.Euler(0,180,180),
		Quaternion.Euler(0,180,-90), Quaternion.Euler(0,180,0)};

	private Quaternion QuaternionFromRotation(Rot rotation)
	{
		return rotations[(int)rotation];
	}

	public static void GenerateConfigurationSpace()
	{
		// Only parts is cleared. Map entries for Empty tiles are skipped and keep any earlier
		// values.
		parts.Clear();

		for(int y = 0; y < Castle.floors; y++)
		{
			for(int x = 0; x < Castle.spaces; x++)
			{
				Coords c = new Coords(x, y);
				if (Castle.GetTile(c) == Tile.Empty)
					continue;

				// This is where the tile's slice begins. Its length is stored after all adders
				// have run.
				int indexNow = parts.Count;
				ICP icp = new ICP(parts.Count);

				Tile below = Castle.GetTile(c - new Coords(0, 1));
				Tile left = Castle.GetTile(c - new Coords(1, 0));
				Tile above = Castle.GetTile(c +new Coords(0, 1));
				Tile right = Castle.GetTile(c + new Coords(1, 0));
				Tile belowLeft = Castle.GetTile(c + new Coords(-1, 1));
				Tile belowRight = Castle.GetTile(c + new Coords(1, 1));
				Tile belowNow = Castle.GetTile(c);

				bool leftInWall = false;
				bool rightInWall = false;

				// A wall whose origin is this tile sets leftInWall, and one whose origin is the
				// next tile to the right sets rightInWall.
				foreach(Construct construct in Castle.castle.walls)
				{
					Coords origin = construct.GetOrigin();
					if(origin == c)
					{
						leftInWall = true;
					}
					else if(origin == (c + new Coords(1,0)))
					{
						rightInWall = true;
					}
				}

				// The tile itself being Basic, Door or Ladder yields a floor run at height 0. The
				// tile at y+1 being one of those, or Empty, yields a ceiling run at height 1.
				bool passableNow = belowNow == Tile.Basic || belowNow == Tile.Door || belowNow == Tile.Ladder;

				// A side counts as passable when its neighbour is Empty or holds a wall. Each
				// passable side gets a vertical run.
				bool passableL = leftInWall || left == Tile.Empty;
				bool passableBelow = above == Tile.Basic || above == Tile.Door || above == Tile.Ladder || above == Tile.Empty;
				bool passableR = rightInWall || right == Tile.Empty;

				// The corner flags depend on the non-passable state of the floor or ceiling plus
				// the type of a neighbouring tile. Each flag adds one quarter-circle part.
				bool connectL = !passableNow && (right == Tile.Basic || right == Tile.Door || right == Tile.Ladder);
				bool connectR = !passableNow && (left == Tile.Basic || left == Tile.Door || left == Tile.Ladder);
				bool connectLB = !passableBelow && !passableL && (belowLeft == Tile.Basic || belowLeft == Tile.Door || belowLeft == Tile.Ladder || belowLeft == Tile.Empty);
				bool connectRB = !passableBelow && !passableR && (belowRight == Tile.Basic || belowRight == Tile.Door || belowRight == Tile.Ladder || belowRight == Tile.Empty);

				if(passableNow) AddHorizontal(c, passableL, passableR, leftInWall, rightInWall, 0);
				if(passableBelow) AddHorizontal(c, passableL, passableR, leftInWall, rightInWall, 1);

				if(passableL) AddVertical(c, passableNow, passableBelow, leftInWall, -1);
				if(passableR) AddVertical(c, passableNow, passableBelow, rightInWall, +1);

				if(connectR) AddRotational(c, 0, -1);
				if(connectL) AddRotational(c, 0, +1);

				if(connectLB) AddRotational(c, 1, -1);
				if(connectRB) AddRotational(c,1,+1);

				icp.count = parts.Count - indexNow;
				partsMap[x, y] = icp;
			}
		}
	

		// This second pass resolves links. Each part's stored tile index is turned into coords,
		// and the part in that tile's slice whose origin is nearest, by Manhattan distance, to
		// this part's dest is chosen.
		for (int i = 0; i < parts.Count; i++)
		{
			SpacePart part = parts[i];
			Coords dCoords = Castle.GetCoords((ushort)part.nextIndex);
			ICP icp = partsMap[dCoords.x, dCoords.y];

			float minimumDistance = 999999999f;
			int minimumIndex = -1;

			for (int j = icp.index; j < icp.index+icp.count; j++)
			{
				SpacePart possible = parts[j];
				float distance = Jive.ManhattanDistance(part.dest, possible.origin);
				if(distance < minimumDistance)
				{
					minimumDistance = distance;
					minimumIndex = j;
				}
			}

			// An empty slice leaves minimumIndex at -1.
			part.nextIndex = minimumIndex;
			parts[i] = part;
		}

		// This pass writes the back links. When several parts lead to the same part, the highest i
		// is kept. A part that no other part reaches keeps the default lastIndex of 0.
		for (int i = 0; i < parts.Count; i++)
		{
			int nextIndex = parts[i].nextIndex;
			if(nextIndex == -1) continue;
			SpacePart part = parts[nextIndex];
			part.lastIndex = i;
			parts[nextIndex] = part;
		}

		for (int i = 0; i < parts.Count; i++)
		{
			SpacePart part = parts[i];
			// floorLast is taken from the floorNext of the part two back links behind this one.
			part.floorLast = parts[parts[part.lastIndex].lastIndex].floorNext;
			parts[i] = part;
		}

	}

	#region AddHorizontal

	private static void AddHorizontal(Coords coords, bool l, bool r, bool lInWall, bool rInWall, float height)
	{
		// dir is -1 for the floor (height 0) and +1 for the ceiling (height 1).
		float dir = Mathf.Sign(height-0.5f);
		Vector3 center = Castle.GetFloorCenter(coords) - new Vector3(0,0.938326f,0);
		// The floor run sits radius above the lowered center, at +0.65. The ceiling run sits at
		// 2*2.4308510 - 0.65 = +4.211702.
		float y = center.y + height*2*2.4308510f - dir*radius;
		// A passable end is inset from the ±1.5 edge by the radius, or by radius + 0.25 at a wall.
		// With the left side open and no wall there, l1 = center.x - 0.85.
		float l1 = center.x - (1.5f - ((l)?radius+(lInWall?0.25f:0):0));
		float l2 = center.x + (1.5f - ((r)?radius+(rInWall?0.25f:0):0));

		float x1, x2;
		bool xValidForN =	false;
		Rot rot;

		// Floor runs go right to left (W), and ceiling runs go left to right (E).
		if(height == 0)
		{
			x1 = l2;
			x2 = l1;
			xValidForN = l;
			rot = Rot.W;
		}
		else
		{
			x1 = l1;
			x2 = l2;
			xValidForN = r;
			rot = Rot.E;
		}

		SpacePart p = new SpacePart();
		p.origin = new Vector3(x1, y, z);
		p.dest = new Vector3(x2, y, z);

		p.length = Jive.ManhattanDistance(p.origin, p.dest);
		// When the far end's side is passable, the next part lies in this same tile. Otherwise it
		// is in the neighbour at x+dir, which is x-1 for floors and x+1 for ceilings.
		p.nextIndex = Castle.GetIndex(xValidForN ? coords : coords + new Coords((int)dir, 0));

		p.rotation = rot;
		p.floorNext = (byte)coords.y;

		parts.Add(p);
		// Only the floor run is recorded as the tile's starting segment.
		if(height == 0)
			startMap[coords.x, coords.y] = parts.Count-1;
	}

	#endregion AddHorizontal

	#region AddVertical

	/// <summary>
	/// dir -1 is the tile's left side and +1 its right. b and t carry whether the floor run and the
	/// ceiling run exist.
	/// </summary>
	private static void AddVertical(Coords coords, bool b, bool t, bool inWall, float dir)
	{
		Vector3 center = Castle.GetFloorCenter(coords) - new Vector3(0,0.938326f,0);
		// The run is set in from the side edge by the radius, plus 0.25 inside a wall.
		float x = center.x + dir*1.5f - dir*(radius + (inWall ? 0.25f : 0));
		// When the floor run exists, the bottom end is raised by the radius to leave room for a
		// corner. Otherwise it drops 0.5 below the center. The top end works the same way against
		// wallHeight - 0.5.
		float y1 = center.y + ((b) ? radius : -0.5f);
		float y2 = center.y + Castle.wallHeight - 0.5f - ((t) ? radius : 0);

		float y;
		bool yValidForS = false;
		Rot rot;

		// The left side is travelled upward (N) and the right side downward (S).
		if (dir == -1)
		{
			y = y1;
			y2 = y2;
			yValidForS = t;
			rot = Rot.N;
		}
		else
		{
			y = y2;
			y2 = y1;
			yValidForS = b;
			rot = Rot.S;
		}

		// If the end is followed by a run in this tile, the next part stays in this tile.
		// Otherwise it moves to y+1 for the left side and y-1 for the right side.
		Coords c = yValidForS ? coords : coords + new Coords(0,(int)-dir);

		SpacePart p = new SpacePart();
		p.origin = new Vector3(x, y, z);
		p.dest = new Vector3(x, y2, z);
		p.length = Jive.ManhattanDistance(p.origin, p.dest);
		p.nextIndex = Castle.GetIndex(c);
		p.rotation = rot;
		p.floorNext = (byte)c.y;

		parts.Add(p);
	}

	#endregion AddVertical

	#region AddRotational
	/// <summary>
	/// The part is a quarter turn between x at ±1.5 and ±0.85 (1.5 minus the radius). Position
	/// moves linearly while the rotation slerps from rotation to rotation2.
	/// </summary>
	private static void AddRotational(Coords coords, float height, float xDir)
	{
		Vector3 center = Castle.GetFloorCenter(coords) - new Vector3(0,0.938326f,0);
		float x1 = center.x + xDir*1.5f;
		float x2 = center.x + xDir*0.85f;

		float y1, y2, xStart, xEnd;
		Rot rot1, rot2;
		Coords newCoords;
		// Next tile by case: a floor corner with xDir -1 goes to x-1 (N→W), and with +1 to y-1
		// (W→S). A ceiling corner with -1 goes to y+1 (E→N), and with +1 to x+1 (S→E).
		if (height == 0)
		{
			if(xDir == -1)
			{
				y1 = center.y;
				y2 = center.y + radius;
				xStart = x2;
				xEnd = x1;
				newCoords = coords + new Coords(-1, 0);
				rot1 = Rot.N; rot2 = Rot.W;
			}
			else
			{
				y1 = center.y + radius;
				y2 = center.y;
				xStart = x1;
				xEnd = x2;
				newCoords = coords + new Coords(0, -1);
				rot1 = Rot.W; rot2 = Rot.S;
			}
		}
		else
		{
			if(xDir == -1)
			{
				y2 = center.y + Castle.wallHeight - 0.5f;
				y1 = center.y + Castle.wallHeight - 0.5f - radius;
				xStart = x1;
				xEnd = x2;
				newCoords = coords + new Coords(0, 1);
				rot1 = Rot.E; rot2 = Rot.N;
			}
			else
			{
				y2 = center.y + Castle.wallHeight - 0.5f - radius;
				y1 = center.y + Castle.wallHeight - 0.5f;
				xStart = x2;
				xEnd = x1;
				newCoords = coords + new Coords(1, 0);
				rot1 = Rot.S; rot2 = Rot.E;
			}
		}

		SpacePart p = new SpacePart();
		p.origin = new Vector3(xStart, y1, z);
		p.dest = new Vector3(xEnd, y2, z);
		p.length = arcLength;
		p.nextIndex = Castle.GetIndex(newCoords);
		p.rotation = rot1;
		p.rotation2 = rot2;
		p.rotational = true;
		p.floorNext = (byte)newCoords.y;

		parts.Add(p);
	}
	#endregion AddRotational







	/*------------+
	| Monobehavior |
	+------------*/

	AnimationState settle;
	AnimationState move;

	public GameObject bigSpark;
	public GameObject eyeSpark;
	public AudioClip placeClip;
	public AudioClip moveClip;
	public AudioClip deathClip;

	private const float radius = 0.65f;
	private const float arcLength = 1.0210176f; // radius * Mathf.PI / 2;
	/// <summary>
	/// Every path part lies at this depth.
	/// </summary>
	private const float z = -1.4f;
	/// <summary>
	/// This is the time into the "settle" animation at which the sparks switch on.
	/// </summary>
	private const float sparksOnTime = 0.8154167f;
	/// <summary>
	/// Subtracting this offset moves the explosion 0.15 along +z from bigSpark.
	/// </summary>
	private const float explosionOffset = -0.15f;

	void OnEnable()
	{
		settle = animation["settle"];
		move = animation["move"];
	}

	SpacePart spacePart;
	float lengthDone;
	bool flip;

	void FixedUpdate()
	{
		if(settle.enabled)
		{
			// The activeSelf check makes the sparks and the place sound fire only once.
			if(!eyeSpark.activeSelf && settle.time >= sparksOnTime)
			{
				bigSpark.SetActive(true);
				eyeSpark.SetActive(true);
				Audio.Play(placeClip);
			}
			if(Jive.IsFinished(settle))
			{
				animation.Play("move");
				Coords thisCoords = Castle.GetCoords(transform.position);
				spacePart = parts[startMap[thisCoords.x, thisCoords.y]];
				// The start distance is measured from the tile's right edge, where floor runs
				// begin.
				lengthDone = Mathf.Abs(transform.position.x - (Castle.GetWallCenter(thisCoords).x+1.5f));
				Audio.Play(moveClip);
			}
		}
		else
		{
			// FixedUpdate reads Time.deltaTime as the fixed step, so progress is distance at
			// speed.
			lengthDone += speed * Time.deltaTime;

			if(lengthDone > spacePart.length)
			{
				// Overshoot carries into the next part. With a part of length 2.0 and lengthDone
				// 2.1, the minion is 0.1 into the next part.
				lengthDone = lengthDone - spacePart.length;
				// dir 1 follows the forward links and dir -1 the back links.
				spacePart = parts[(dir == 1) ? spacePart.nextIndex : spacePart.lastIndex];
				transform.rotation = QuaternionFromRotation(spacePart.rotation);
				// A flip is armed when the floor ahead is not in play, and Flip then turns the
				// minion halfway along that part.
				flip = !Castle.IsInPlay((dir == 1) ? spacePart.floorNext : spacePart.floorLast);
			}
			if(flip && lengthDone > spacePart.length*0.5f)
			{
				Flip();
			}

			// Travel with dir -1 runs from dest back to origin.
			float lerp = lengthDone / spacePart.length;
            if(dir == -1)
                lerp = 1-lerp;

            
			if (spacePart.rotational)
			{
				transform.rotation = Quaternion.Slerp(rotations[(int)spacePart.rotation],
				                              rotations[(int)spacePart.rotation2],
				                              lerp);
			}


			transform.position = spacePart.origin * (1-lerp) + spacePart.dest * lerp;
		}
	}

	/// <summary>
	/// This reverses the direction and mirrors x scale. Clearing flip keeps one armed flip from
	/// firing twice.
	/// </summary>
	void Flip()
	{
		flip = false;
		dir = -dir;
		Vector3 scale = transform.localScale;
		scale.x = -scale.x;
		transform.localScale = scale;
	}

	void OnTriggerEnter(Collider other)
	{
		Character character = other.GetComponent<Character>();
		// A character is hit only if it can be shocked and does not already have the ShockMinion
		// influence, so one contact counts once.
		if(character && hitsLeft > 0 && character.isShockable && !character.HasInfluence(Character.Inf.ShockMinion))
		{
			character.Influence(Character.Inf.ShockMinion, -1);
			character.GetComponent<Attackable>().Hit(damage, gameObject, 0, true);
			hitsLeft--;
			if(hitsLeft <= 0)
			{
				Audio.Play(deathClip);
				// Destroy takes effect later in the frame, so bigSpark can still be read for the
				// explosion position.
				Destroy(gameObject);
				Game.Explosion(bigSpark.transform.position - new Vector3(0, 0, explosionOffset));
			}
		}
	}
}
