/*
 * Copies an animatable color onto this object's tk2d sprite, and a second color onto its direct
 * children's sprites, on every frame, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dAnimationAdapter : MonoBehaviour
{
    public Color color = Color.white;
    public Color colorChildren = Color.white;
    private tk2dBaseSprite sprite;

    // Use this for initialization
    void Start()
    {
        // The sprite is looked up only once here, so a sprite component added later is never
        // picked up.
        sprite = this.GetComponent<tk2dBaseSprite>();
        if (sprite != null)
        {
            sprite.color = color;
        }
    }

    void Update()
    {
        if (sprite != null && sprite.color != color)
        {
            sprite.color = color;
        }

        // Iterating a Transform visits only direct children, so deeper descendants keep their own
        // colors.
        foreach (Transform child in transform)
        {
            tk2dBaseSprite childSprite = child.gameObject.GetComponent<tk2dBaseSprite>();
            if (childSprite != null)
            {
                childSprite.color = colorChildren;
            }
        }
    }
}
