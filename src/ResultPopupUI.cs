/*
 * Shows a popup that starts hidden and lists seven integers labelled A to G, one per line; Hide
 * only deactivates the panel and leaves the last text in place.
 */
using UnityEngine;
using TMPro;

public class ResultPopupUI : MonoBehaviour
{
    [Header("UI")]
    public GameObject rootPanel;
    public TMP_Text contentText;

    private void Awake()
    {
        if (rootPanel != null)
        {
            rootPanel.SetActive(false);
        }
    }

    public void Show(int A, int B, int C, int D, int E, int F, int G)
    {
        if (rootPanel != null)
        {
            rootPanel.SetActive(true);
        }

        if (contentText != null)
        {
            // Each value, including G, ends with a newline.
            contentText.text =
                $"A: {A}\n" +
                $"B: {B}\n" +
                $"C: {C}\n" +
                $"D: {D}\n" +
                $"E: {E}\n" +
                $"F: {F}\n" +
                $"G: {G}\n";
        }
    }

    public void Hide()
    {
        if (rootPanel != null)
        {
            rootPanel.SetActive(false);
        }
    }
}
