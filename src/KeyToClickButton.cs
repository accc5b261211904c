/*
 * Lets a keyboard key press the Button on the same GameObject: each frame, a key-down on
 * triggerKey invokes onClick, but only while the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyToClickButton : MonoBehaviour
{
    [Header("Keyboard Settings")]
    [Tooltip("按下该键时触发 Button 点击")]
    public KeyCode triggerKey = KeyCode.C;

    private Button button;

    void Awake()
    {
        button = GetComponent<Button>();

        if (button == null)
            Debug.LogError("KeyToClickButton: 当前物体上没有 Button 组件！");
    }

    void Update()
    {
        if (button == null)
            return;

        if (Input.GetKeyDown(triggerKey) && button.interactable)
        {
            button.onClick.Invoke();
        }
    }
}
