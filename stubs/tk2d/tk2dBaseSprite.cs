// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite whose colour is kept as a plain value.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	Color _color = Color.white;

	public Color color { get { return _color; } set { _color = value; } }
}
