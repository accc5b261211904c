/*
 * Maps world positions onto a square XZ grid with spacing cellSize, and checks with a downward
 * raycast whether a point lies over the plot collider. SnapWorld and WorldToCellKey round the same
 * way, so CellCenterWorld(WorldToCellKey(p), p.y) gives the same point as SnapWorld(p).
 */
using UnityEngine;

public class PlotArea : MonoBehaviour
{
    [Header("Allowed Area (Collider)")]
    public Collider plotCollider;
    public LayerMask plotLayerMask;

    [Header("Grid")]
    public float cellSize = 2f;
    public float rayHeight = 50f;
    public float rayDistance = 200f;

    // 1) 월드 위치를 셀 크기 단위 그리드로 스냅
    public Vector3 SnapWorld(Vector3 worldPos)
    {
        // Example with cellSize 2: x = 3.1 gives 1.55, which rounds to 2, giving 4; y is kept as
        // given.
        float x = Mathf.Round(worldPos.x / cellSize) * cellSize;
        float z = Mathf.Round(worldPos.z / cellSize) * cellSize;
        return new Vector3(x, worldPos.y, z);
    }

    // 2) 그리드 셀 키 (중복 방지용)
    public Vector2Int WorldToCellKey(Vector3 worldPos)
    {
        int gx = Mathf.RoundToInt(worldPos.x / cellSize);
        int gz = Mathf.RoundToInt(worldPos.z / cellSize);
        return new Vector2Int(gx, gz);
    }

    // 셀 키를 월드 중심으로 변환
    public Vector3 CellCenterWorld(Vector2Int key, float y)
    {
        return new Vector3(key.x * cellSize, y, key.y * cellSize);
    }

    // 3) 이 지점이 부지 콜라이더 위인지 레이로 검사
    public bool IsAllowed(Vector3 worldPos)
    {
        if (plotCollider == null) return false;

        // With the defaults the ray starts 50 above the point and reaches 150 below it.
        Vector3 start = worldPos + Vector3.up * rayHeight;
        Ray ray = new Ray(start, Vector3.down);

        // This is a global physics setting, so it also applies to every later query.
        Physics.queriesHitBackfaces = true;

        if (Physics.Raycast(ray, out RaycastHit hit, rayDistance, plotLayerMask))
        {
            // Only a hit on the assigned collider counts, and the nearest hit in the mask decides.
            return hit.collider == plotCollider;
        }
        return false;
    }
}
