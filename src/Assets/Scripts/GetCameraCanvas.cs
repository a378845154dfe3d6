/*
 * On Awake, points this Canvas's worldCamera at the camera on the object tagged MainCamera.
 */
using UnityEngine;

public class GetCameraCanvas : MonoBehaviour
{
	void Awake()
	{
        Canvas canvas = GetComponent<Canvas>();
        canvas.worldCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
	}
}
