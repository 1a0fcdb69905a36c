/*
 * Builds and caches the flat four-corner shapes for walls, floors, landings and their colliders,
 * and turns them into Unity meshes. Initialize fills a 50-slot static table: five uncolored
 * shapes, then nine colored shapes for each of the five color suffixes. Each textured shape takes
 * its UVs from the atlas sprite named by a prefix plus a suffix. GetQuad reads a slot back by id
 * and color, Shift moves a quad's left and right edges, and MakeMesh packs one or two offset quads
 * into a new Mesh. Initialize has to run before GetQuad, because until then every slot is
 * unfilled.
 */
using UnityEngine;


public class Quads
{
	const int noncoloredCount = 5;
	/// <summary>
	/// Stride from one color's block of slots to the next, used the same way by Initialize and
	/// GetQuad.
	/// </summary>
	const int coloredCount = 9;

	/** Constants
	 */
	public const int numColors = 5;
	/// <summary>
	/// These are used as plus-or-minus values around the origin, so full spans are twice as large;
	/// for example, a wall is 3 wide and 5.361702 tall.
	/// </summary>
	const float wallWidthH = 1.5f;
	const float wallHeightH = 2.680851f;
	const float wallThickH = 0.4f;
	/// <summary>
	/// Depth of a floor tile below its top edge: 2.680851 - 1.742525 = 0.938326, used as the bottom
	/// y of every floor quad.
	/// </summary>
	const float floorOffset = wallHeightH - 1.742525f;
	const float floorThickH = 0.25f;
	const float outsideFloorWidthH = 2.5f;
	const float outsideFloorHeightH = 0.7285276f;
	const float dirtWidthH = 2.5f;
	const float dirtHeightH = 2.2076025f;
	const float braceHeight = 0.7291666f;
	const float landingHeight = 1.26f;
	const float longFloorWidthH = 25f;

	private static Quad[] quads = new Quad[noncoloredCount + numColors * coloredCount];   // 5 non-colored plus 9 colored for each of 5 colors
	/// <summary>
	/// Suffixes appended to each colored sprite name; position c in this array selects the block
	/// starting at c * coloredCount in Initialize.
	/// </summary>
	private static string[] colorNames = new string[] { "_blue", "_green", "_purple", "_red", "_yellow" };
 
	/// <summary>
	/// Textured quads get their UVs from Atlases.InjectUVs by sprite name. The three collider quads
	/// instead set normalDefined and a normal, keep uvDefined false and receive no injected UVs.
	/// </summary>
	public static void Initialize()
	{
		Quad q;
		q = new Quad();
		q.normalDefined = false;
		q.uvDefined = true;
		// A narrow upright strip in the z = 0 plane, 0.8 wide and the full wall height.
		q.pll = new Vector3(-wallThickH, -wallHeightH, 0f); // Lower-left
		q.pul = new Vector3(-wallThickH, wallHeightH, 0f); // Upper-left
		q.pur = new Vector3(wallThickH, wallHeightH, 0f); // Upper-right
		q.plr = new Vector3(wallThickH, -wallHeightH, 0f); // Lower-right
		Atlases.InjectUVs(ref q, "CDB_frame_vertical");
		quads[(int)QuadID.wallCrossSection] = q;
		q = new Quad();
		q.normalDefined = false;
		q.uvDefined = true;
		// Full wall width and 0.5 tall, centered on y = 0.
		q.pll = new Vector3(-wallWidthH, 0-floorThickH, 0f); // Lower-left
		q.pul = new Vector3(-wallWidthH, floorThickH, 0f); // Upper-left
		q.pur = new Vector3(wallWidthH, floorThickH, 0f); // Upper-right
		q.plr = new Vector3(wallWidthH, 0-floorThickH, 0f); // Lower-right
		Atlases.InjectUVs(ref q, "CDB_frame_horizontal");
		quads[(int)QuadID.floorCrossSection] = q;
		q = new Quad();
		q.normalDefined = true;
		q.uvDefined = false;
		// A horizontal 3 by 3 square in the xz plane at y = 0, with its normal pointing up.
		q.pll = new Vector3(-wallWidthH, 0f, -wallWidthH); // Lower-left
		q.pul = new Vector3(-wallWidthH, 0f, wallWidthH); // Upper-left
		q.pur = new Vector3(wallWidthH, 0f, wallWidthH); // Upper-right
		q.plr = new Vector3(wallWidthH, 0f, -wallWidthH); // Lower-right
		q.normal = Vector3.up;
		quads[(int)QuadID.floorCollider] = q;
		q = new Quad();
		q.normalDefined = true;
		q.uvDefined = false;
		// Lies in the x = 0 plane, running from y = -0.5 up to 0 across the full depth z = ±1.5.
		q.pll = new Vector3(0f, -0.5f, -wallWidthH); // Lower-left
		q.pul = new Vector3(0f, 0f, -wallWidthH); // Upper-left
		q.pur = new Vector3(0f, 0f, wallWidthH); // Upper-right
		q.plr = new Vector3(0f, -0.5f, wallWidthH); // Lower-right
		q.normal = Vector3.up;
		quads[(int)QuadID.floorColliderCrossSection] = q;
		q = new Quad();
		q.normalDefined = true;
		q.uvDefined = false;
		// An upright panel in the x = 0 plane that covers the wall's full height and depth, with
		// its normal along +x.
		q.pll = new Vector3(0f, -wallHeightH, -wallWidthH); // Lower-left
		q.pul = new Vector3(0f, -wallHeightH, wallWidthH); // Upper-left
		q.pur = new Vector3(0f, wallHeightH, wallWidthH); // Upper-right
		q.plr = new Vector3(0f, wallHeightH, -wallWidthH); // Lower-right
		q.normal = Vector3.right;
		quads[(int)QuadID.wallCollider] = q;
		// Each pass fills the nine colored slots for color c at offset c * 9; for example, c = 2
		// (_purple) fills id + 18.
		for (int c = 0; c < numColors; ++c) {
			string colorName = colorNames[c];
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			// The three wall faces share one 3 by 5.36 rectangle and differ only in sprite.
			q.pll = new Vector3(-wallWidthH, -wallHeightH, 0f); // Lower-left
			q.pul = new Vector3(-wallWidthH, wallHeightH, 0f); // Upper-left
			q.pur = new Vector3(wallWidthH, wallHeightH, 0f); // Upper-right
			q.plr = new Vector3(wallWidthH, -wallHeightH, 0f); // Lower-right
			Atlases.InjectUVs(ref q, "CDB_wall_1" + colorName);
			quads[(int)QuadID.wall + c * coloredCount] = q;
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			q.pll = new Vector3(-wallWidthH, -wallHeightH, 0f); // Lower-left
			q.pul = new Vector3(-wallWidthH, wallHeightH, 0f); // Upper-left
			q.pur = new Vector3(wallWidthH, wallHeightH, 0f); // Upper-right
			q.plr = new Vector3(wallWidthH, -wallHeightH, 0f); // Lower-right
			Atlases.InjectUVs(ref q, "t2_wall1" + colorName);
			quads[(int)QuadID.wallDark + c * coloredCount] = q;
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			q.pll = new Vector3(-wallWidthH, -wallHeightH, 0f); // Lower-left
			q.pul = new Vector3(-wallWidthH, wallHeightH, 0f); // Upper-left
			q.pur = new Vector3(wallWidthH, wallHeightH, 0f); // Upper-right
			q.plr = new Vector3(wallWidthH, -wallHeightH, 0f); // Lower-right
			Atlases.InjectUVs(ref q, "CDB_t4_wall" + colorName);
			quads[(int)QuadID.wallVac + c * coloredCount] = q;
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			// Floor quads stand at z = wallWidthH and reach from y = 0 at the top down to y =
			// -floorOffset.
			q.pll = new Vector3(-wallWidthH, -floorOffset, wallWidthH); // Lower-left
			q.pul = new Vector3(-wallWidthH, 0f, wallWidthH); // Upper-left
			q.pur = new Vector3(wallWidthH, 0f, wallWidthH); // Upper-right
			q.plr = new Vector3(wallWidthH, -floorOffset, wallWidthH); // Lower-right
			Atlases.InjectUVs(ref q, "CDB_t1_floor" + colorName);
			quads[(int)QuadID.floorEmpty + c * coloredCount] = q;
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			q.pll = new Vector3(-wallWidthH, -floorOffset, wallWidthH); // Lower-left
			q.pul = new Vector3(-wallWidthH, 0f, wallWidthH); // Upper-left
			q.pur = new Vector3(wallWidthH, 0f, wallWidthH); // Upper-right
			q.plr = new Vector3(wallWidthH, -floorOffset, wallWidthH); // Lower-right
			Atlases.InjectUVs(ref q, "CDB_t1_floortile_1" + colorName);
			quads[(int)QuadID.floorLight + c * coloredCount] = q;
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			q.pll = new Vector3(-wallWidthH, -floorOffset, wallWidthH); // Lower-left
			q.pul = new Vector3(-wallWidthH, 0f, wallWidthH); // Upper-left
			q.pur = new Vector3(wallWidthH, 0f, wallWidthH); // Upper-right
			q.plr = new Vector3(wallWidthH, -floorOffset, wallWidthH); // Lower-right
			Atlases.InjectUVs(ref q, "CDB_t1_floortile_2" + colorName);
			quads[(int)QuadID.floorDark + c * coloredCount] = q;
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			q.pll = new Vector3(-wallWidthH, -floorOffset, wallWidthH); // Lower-left
			q.pul = new Vector3(-wallWidthH, 0f, wallWidthH); // Upper-left
			q.pur = new Vector3(wallWidthH, 0f, wallWidthH); // Upper-right
			q.plr = new Vector3(wallWidthH, -floorOffset, wallWidthH); // Lower-right
			Atlases.InjectUVs(ref q, "CDB_t4_floortile_1" + colorName);
			quads[(int)QuadID.floorVacLight + c * coloredCount] = q;
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			q.pll = new Vector3(-wallWidthH, -floorOffset, wallWidthH); // Lower-left
			q.pul = new Vector3(-wallWidthH, 0f, wallWidthH); // Upper-left
			q.pur = new Vector3(wallWidthH, 0f, wallWidthH); // Upper-right
			q.plr = new Vector3(wallWidthH, -floorOffset, wallWidthH); // Lower-right
			Atlases.InjectUVs(ref q, "CDB_t4_floortile_2" + colorName);
			quads[(int)QuadID.floorVacDark + c * coloredCount] = q;
			q = new Quad();
			q.normalDefined = false;
			q.uvDefined = true;
			// The landing hangs 1.26 below y = 0 in the z = 0 plane.
			q.pll = new Vector3(-wallWidthH, -landingHeight, 0f); // Lower-left
			q.pul = new Vector3(-wallWidthH, 0f, 0f); // Upper-left
			q.pur = new Vector3(wallWidthH, 0f, 0f); // Upper-right
			q.plr = new Vector3(wallWidthH, -landingHeight, 0f); // Lower-right
			Atlases.InjectUVs(ref q, "t1_ladderfloor" + colorName);
			quads[(int)QuadID.landing + c * coloredCount] = q;
		}
	} // Initialize()

	/// <summary>
	/// The slot index is the id's value plus (int)c * coloredCount, and Colors.none adds nothing;
	/// for example, a color whose value is 3 reads slot (int)id + 27.
	/// </summary>
	public static Quad GetQuad(QuadID id, Colors c = Colors.none)
	{
		return quads[(int)id + ((c == Colors.none) ? 0 : ((int)c * coloredCount))];
	} // getQuad()

	/// <summary>
	/// Only x coordinates change: the left corners move by lSideShift and the right corners by
	/// rSideShift. Y, z and the UVs stay as they were, so the texture stretches or squeezes to fit.
	/// For example, a wall spanning -1.5 to 1.5 given Shift(q, 0.4f, -0.4f) then spans -1.1 to 1.1.
	/// </summary>
	public static Quad Shift(Quad q, float lSideShift, float rSideShift)
	{
		float d = (q.pur - q.pul).x;
		float uvd = (q.uvur - q.uvul).x;
		q.pll.x += lSideShift;
		q.pul.x += lSideShift;
		q.pur.x += rSideShift;
		q.plr.x += rSideShift;
		return q;
	} // Shift()

	/// <summary>
	/// Writes quad number i into shared arrays: corners go to vertex slots 4i to 4i+3 and two
	/// triangles to index slots 6i to 6i+5. For example, i = 1 fills vertices 4 to 7 and indices 6
	/// to 11. The triangles (ll, ul, ur) and (ur, lr, ll) share the ll–ur diagonal, and the UVs
	/// follow the vertices' corner order.
	/// </summary>
	private static void AddToMesh(Vector3[] vertices, int[] triangles, Vector2[] uv, int i, Quad q, Vector3 o)
	{
		i *= 4;	// 4 vertices per quad
		// (4i * 3) / 2 equals 6i, so the integer division never drops a remainder.
		int t = (i * 3) / 2; // 6 triangle indices per quad
		vertices[i + 0] = q.pll + o; // this or that (just depends on wall left or wall right)
		vertices[i + 1] = q.pul + o; // this or that (just depends on wall left or wall right)
		vertices[i + 2] = q.pur + o; // this or that (just depends on wall left or wall right)
		vertices[i + 3] = q.plr + o; // this or that (just depends on wall left or wall right)
		triangles[t + 0] = i;
		triangles[t + 1] = i + 1;
		triangles[t + 2] = i + 2;
		triangles[t + 3] = i + 2;
		triangles[t + 4] = i + 3;
		triangles[t + 5] = i;
		uv[i + 0] = q.uvll;
		uv[i + 1] = q.uvul;
		uv[i + 2] = q.uvur;
		uv[i + 3] = q.uvlr;
	} // AddToMesh()

	public static Mesh MakeMesh(Quad q, Vector3 o)
	{
		// Arrays sized for exactly one quad; the offset o is added to every corner.
		Vector3[] vertices = new Vector3[4];
		int[] triangles = new int[6];
		Vector2[] uv = new Vector2[4];
		AddToMesh(vertices, triangles, uv, 0, q, o);
		return new Mesh { vertices = vertices, triangles = triangles, uv = uv };
	} // MakeMesh()

	public static Mesh MakeMesh(Quad q1, Quad q2, Vector3 o1, Vector3 o2)
	{
		// Eight vertices and 12 indices for two quads; q1 takes slot 0 and q2 takes slot 1, each
		// moved by its own offset.
		Vector3[] vertices = new Vector3[8];
		int[] triangles = new int[8 * 3 / 2];
		Vector2[] uv = new Vector2[8];
		AddToMesh(vertices, triangles, uv, 0, q1, o1);
		AddToMesh(vertices, triangles, uv, 1, q2, o2);
		return new Mesh { vertices = vertices, triangles = triangles, uv = uv };
	} // MakeMesh()

} // Quads
