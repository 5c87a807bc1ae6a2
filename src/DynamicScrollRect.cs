/*
 * Sizes a scroll view's content to a multiple of the view's own rect and makes every page exactly
 * one view in size. For example, a 400×300 view with widthX 2 gets 800×300 content holding two
 * 400×300 pages.
 */
using UnityEngine;

public class DynamicScrollRect : MonoBehaviour
{

    private RectTransform scrollRect;
    public RectTransform content;
    public RectTransform[] contentValues;
    public float widthX = 1;
    public float heightX = 1;
    
    // Use this for initialization
    void Start () {
        scrollRect = GetComponent<RectTransform>();

        var dmSize = scrollRect.rect.size;

        Vector2 newContentSize = new Vector2(dmSize.x* widthX, dmSize.y* heightX);
        content.sizeDelta = newContentSize;

        for (int i = 0; i < contentValues.Length; i++)
        {
            contentValues[i].sizeDelta = dmSize;
        }

    }
}
