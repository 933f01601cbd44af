/*
 * A UI graphic that holds a sprite plus an optional runtime override, and reports layout sizes
 * from whichever one is shown. Setting either sprite marks the graphic fully dirty, but only when
 * the value actually changes. mainTexture and the preferred sizes read overrideSprite, and every
 * screen point passes the raycast filter.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;


public class BaseImage : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter, ISerializationCallbackReceiver
{
    [SerializeField][FormerlySerializedAs("m_Frame")]
    private Sprite m_Sprite;

    /// <summary>
    /// Not serialized, so it is not saved with the object; while it is null, overrideSprite returns
    /// m_Sprite instead.
    /// </summary>
    [NonSerialized]
    private Sprite m_OverrideSprite;

    private void Update()
    {
    }
    public Sprite sprite
    {
        get { return m_Sprite; }
        set
        {
            if (SetPropertyUtilityExt.SetClass(ref m_Sprite, value))
                SetAllDirty();
        }
    }

    public Sprite overrideSprite
    {
        get
        {
            return m_OverrideSprite == null ? sprite : m_OverrideSprite;
        }
        set
        {
            if (SetPropertyUtilityExt.SetClass(ref m_OverrideSprite, value)) SetAllDirty();
        }
    }

    public override Texture mainTexture
    {
        get
        {
            // With no sprite at all, the shared white texture is returned, so the graphic still
            // has a texture to draw with.
            return overrideSprite == null ? s_WhiteTexture : overrideSprite.texture;
        }
    }

    /// <summary>
    /// Ratio of the sprite's pixels per unit to the canvas reference, each defaulting to 100 when
    /// the sprite or canvas is missing. It reads sprite, not overrideSprite. Example: sprite 200
    /// over canvas 100 gives 2.
    /// </summary>
    public float pixelsPerUnit
    {
        get
        {
            float spritePixelsPerUnit = 100;
            if (sprite)
                spritePixelsPerUnit = sprite.pixelsPerUnit;

            float referencePixelsPerUnit = 100;
            if (canvas)
                referencePixelsPerUnit = canvas.referencePixelsPerUnit;

            return spritePixelsPerUnit / referencePixelsPerUnit;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
	{
		base.OnPopulateMesh(vh);
	}

    public void OnAfterDeserialize()
    {
    }

    public void OnBeforeSerialize()
    {
    }

    public virtual void CalculateLayoutInputHorizontal() { }
    public virtual void CalculateLayoutInputVertical() { }

    public virtual float minWidth { get { return 0; } }
    public virtual float preferredWidth
    {
        get
        {
            if (overrideSprite == null)
                return 0;
            // Example: a 400-pixel-wide rect with a ratio of 2 gives a preferred width of 200;
            // with no sprite and no canvas the ratio is 1, so the width equals the rect width.
            return overrideSprite.rect.size.x / pixelsPerUnit;
        }
    }

    /// <summary>
    /// A value of -1 leaves flexible sizing unset for layout groups.
    /// </summary>
    public virtual float flexibleWidth { get { return -1; } }
    public virtual float minHeight { get { return 0; } }
    public virtual float preferredHeight
    {
        get
        {
            if (overrideSprite == null)
                return 0;
            return overrideSprite.rect.size.y / pixelsPerUnit;
        }
    }
    public virtual float flexibleHeight { get { return -1; } }

    public virtual int layoutPriority { get { return 0; } }
    public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return true;
    }
}
