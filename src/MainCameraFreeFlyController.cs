/*
 * Flies the camera freely. Holding the right mouse button locks the cursor and turns the view by
 * mouse, while WASD, E and Q move it relative to where it faces. Each frame turns first and then
 * moves, so movement uses the rotation just applied. When clampPosition is set, the new position
 * is clamped into a BoundsProvider's bounds or, without one, into boundsCenter and boundsSize.
 */
using UnityEngine;

public class MainCameraFreeFlyController : MonoBehaviour
{
    [Header("Move")]
    public float moveSpeed = 10f;
    public float fastMultiplier = 3f;     // Shift
    public float slowMultiplier = 0.25f;  // Ctrl

    [Header("Look (Hold RMB)")]
    public float lookSensitivity = 2f;
    public float pitchMin = -85f;
    public float pitchMax = 85f;
    public bool invertY = false;

    [Header("Bounds (optional)")]
    public bool clampPosition = true;

    [Tooltip("未指定 BoundsProvider 时使用的默认范围（世界坐标）。")]
    public Vector3 boundsCenter = Vector3.zero;
    public Vector3 boundsSize = new Vector3(200, 80, 200);

    [Tooltip("如果指定，则使用该 BoundsProvider 的 Bounds 作为限制范围（更方便后期调范围）。")]
    public BoundsProvider boundsProvider;

    private float yaw;
    private float pitch;

    void Awake()
    {
        Vector3 euler = transform.eulerAngles;
        yaw = euler.y;
        // Euler x comes back in 0–360, so a camera tilted 30° up reads 330 and is mapped to -30 to
        // match the pitch clamp range.
        pitch = NormalizePitch(euler.x);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    void Update()
    {
        HandleLook();
        HandleMove();
    }

    void HandleLook()
    {
        // 鼠标右键按住才转头
        if (!Input.GetMouseButton(1))
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            return;
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        float mx = Input.GetAxis("Mouse X");
        float my = Input.GetAxis("Mouse Y");

        yaw += mx * lookSensitivity;
        // Moving the mouse up gives a positive Mouse Y, and a negative pitch looks up, so the sign
        // is flipped unless invertY is set.
        pitch += (invertY ? my : -my) * lookSensitivity;
        pitch = Mathf.Clamp(pitch, pitchMin, pitchMax);

        transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
    }

    void HandleMove()
    {
        float speed = moveSpeed;

        // 加速 / 减速
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) speed *= fastMultiplier;
        // Both multipliers apply if Shift and Ctrl are held together: 10 × 3 × 0.25 gives 7.5
        // units per second.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) speed *= slowMultiplier;

        // WASD 平面移动
        float x = Input.GetAxisRaw("Horizontal"); // A/D
        float z = Input.GetAxisRaw("Vertical");   // W/S
                                                  // 上下：E 上，Q 下

        float y = 0f;
        if (Input.GetKey(KeyCode.E)) y += 1f;
        if (Input.GetKey(KeyCode.Q)) y -= 1f;

        Vector3 wish = (transform.right * x) + (transform.forward * z) + (Vector3.up * y);

        // Normalizing only above length 1 keeps combined inputs from moving faster (W+D gives
        // about 1.41) while leaving partial input untouched.
        if (wish.sqrMagnitude > 1f) wish.Normalize();

        Vector3 newPos = transform.position + wish * speed * Time.deltaTime;

        if (clampPosition)
        {
            Bounds b = GetBounds();
            newPos = ClampToBounds(newPos, b);
        }

        transform.position = newPos;
    }

    Bounds GetBounds()
    {
        if (boundsProvider != null)
        {
            return boundsProvider.GetWorldBounds();
        }

        // 默认：用你指定的 center/size
        return new Bounds(boundsCenter, boundsSize);
    }

    static Vector3 ClampToBounds(Vector3 p, Bounds b)
    {
        p.x = Mathf.Clamp(p.x, b.min.x, b.max.x);
        p.y = Mathf.Clamp(p.y, b.min.y, b.max.y);
        p.z = Mathf.Clamp(p.z, b.min.z, b.max.z);
        return p;
    }

    static float NormalizePitch(float x)
    {
        if (x > 180f) x -= 360f;
        return x;
    }
}
