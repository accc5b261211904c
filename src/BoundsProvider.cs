/*
 * Supplies a world-space Bounds for the free-fly camera clamp. It prefers the BoxCollider's
 * bounds, then the Renderer's, and otherwise returns a 10-unit cube centered on this object.
 */
using UnityEngine;

public class BoundsProvider : MonoBehaviour
{
    [Tooltip("优先使用这个 BoxCollider 的 bounds 作为范围（建议用一个 Trigger BoxCollider 做边界盒）。")]
    public BoxCollider box;

    [Tooltip("没有 BoxCollider 时，使用这个 Renderer 的 bounds（例如一个可见的边界立方体）。")]
    public Renderer rendererBounds;

    public Bounds GetWorldBounds()
    {
        if (box != null)
            return box.bounds;

        if (rendererBounds != null)
            return rendererBounds.bounds;

        // 兜底：用自身物体位置做一个很小的 bounds
        return new Bounds(transform.position, Vector3.one * 10f);
    }
}
