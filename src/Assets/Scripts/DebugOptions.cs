/*
 * Sets the money value to zero in memory and in the saved PlayerPrefs entry.
 */
using UnityEngine;

public class DebugOptions : MonoBehaviour
{
    public void ResetMoney()
    {
        GameManager.Instance.Money.Value = 0;
        PlayerPrefs.SetFloat("Money", 0);
    }
}
