using UnityEngine;

namespace proSmallPusher
{
    /// <summary>
    /// Fits the RectTransform it is added to into Screen.safeArea, so a full-screen panel keeps
    /// clear of notches and rounded corners. Anchors are fractions of the screen, hence the
    /// division by its size.
    /// </summary>
    public class FitSafeArea : MonoBehaviour
    {
        void Start()
        {
            RectTransform rect = GetComponent<RectTransform>();
            Rect safeArea = Screen.safeArea;
            float width = Screen.width;
            float height = Screen.height;
            rect.anchorMin = new Vector2(safeArea.x / width, safeArea.y / height);
            rect.anchorMax = new Vector2((safeArea.x + safeArea.width) / width, (safeArea.y + safeArea.height) / height);
        }
    }
}
