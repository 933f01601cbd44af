/*
 * Invisible Image whose clickable area is limited to a PolygonCollider2D. It draws no geometry and
 * accepts a raycast only where the collider contains the point. It calls OnPress each time a
 * raycast is accepted.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (PolygonCollider2D))]
public class UIPolygon : Image
{
    public VoidDelegate OnPress;
    /// <summary>
    /// 禁止Image的网格化
    /// </summary>
    protected UIPolygon()
    {
        useLegacyMeshGeneration = true;
    }

    private PolygonCollider2D _polygon;
    private PolygonCollider2D polygon
    {
        get
        {
            // The collider is looked up on first use and cached.
            if (_polygon == null)
            {
                _polygon = GetComponent<PolygonCollider2D>();
            }
            return _polygon;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        bool bValid = base.IsRaycastLocationValid(screenPoint, eventCamera);
        if (bValid && polygon != null)
        {
            //以下实现局部坐标点击，子节点如果没有设置碰撞区域，将会透传到父亲节点。
            bool findHit = polygon.OverlapPoint(screenPoint);
            if (findHit && OnPress != null)
            {
                OnPress();
            }
            return findHit;
        }
        else if(bValid)
        {
            // Without a collider, any point the base Image accepts counts as a press.
            if (OnPress != null)
            {
                OnPress();
            }
        }

        return bValid;
    }
}
