/*
 * At Start, sets the layout group's leading padding (top when vertical, left when horizontal) from
 * the grandparent's size and this rect's size along that axis.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StorePopupScrolling : MonoBehaviour
{
    public enum Orientation
    {
        Horizontal,
        Vertical
    }
    
    [Header("Parameters")] 
    public Orientation orientation;

    [Header("References")]
    public LayoutGroup layoutGroup;
    
    private void Start()
    {
        if (orientation == Orientation.Vertical)
        {
            layoutGroup.padding.top = (int) (transform.parent.parent.GetComponent<RectTransform>().rect.height / 2);
            // Half the grandparent's height minus half this rect's height; with 1000 and 300 that
            // gives 350, truncated to an int. The value is computed once, so later resizes do not
            // update it.
            layoutGroup.padding.top = (int) (transform.parent.parent.GetComponent<RectTransform>().rect.height / 2 - GetComponent<RectTransform>().rect.height/2);
        }
        else
        {
            layoutGroup.padding.left = (int) (transform.parent.parent.GetComponent<RectTransform>().rect.width / 2);
            // The same calculation on width; only the left padding changes.
            layoutGroup.padding.left = (int) (transform.parent.parent.GetComponent<RectTransform>().rect.width / 2 - GetComponent<RectTransform>().rect.width/2);
        }
    }
}
