/*
 * Moves the camera vertically to follow the last point drawn by a Drawer, smoothed with
 * SmoothDamp. It subscribes to the MainMenu's level and tutorial events. When loading starts, the
 * camera snaps to y 0. When loading ends, it finds the new Drawer, which LateUpdate then follows.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
	public bool followRelative;
	public float FollowTime;
	public Drawer DataDrawer;

	/// <summary>
	/// Velocity state that SmoothDamp reads and updates from frame to frame.
	/// </summary>
	private float _followSpeed;
	private MainMenu _menu;
	private float _initialPos;


	private void Start()
	{
		_initialPos = transform.localPosition.y;
		_menu = FindObjectOfType<MainMenu>();
		_menu.OnLevelLoaded += OnLevelLoaded;
		_menu.OnLevelStartLoading += OnLevelStartLoading;
		_menu.OnTutoLoaded += OnLevelLoaded;
		_menu.OnTutoStartLoading += OnLevelStartLoading;
	}

	private void OnLevelLoaded()
	{
		DataDrawer = FindObjectOfType<Drawer>();
	}

	private void OnLevelStartLoading()
	{
		Vector3 pos;
		pos = transform.position;
		pos.y = 0f;
		transform.position = pos;

	}

	private void LateUpdate()
	{
		if (DataDrawer == null)
			return;
		if (GameManager.Instance.Pause)
			return;

		Vector3 point = DataDrawer.LastPoint;
		// A zero point counts as nothing drawn yet, so the camera holds still.
		if (point == Vector3.zero)
			return;
		
		Vector3 pos = transform.position;
		if (followRelative)
			point.y += _initialPos;
		pos.y = Mathf.SmoothDamp(pos.y, point.y, ref _followSpeed, FollowTime);
		transform.position = pos;
	}

	private void OnDestroy()
	{
		_menu.OnLevelLoaded -= OnLevelLoaded;
		_menu.OnLevelStartLoading -= OnLevelStartLoading;
		_menu.OnTutoLoaded -= OnLevelLoaded;
		_menu.OnTutoStartLoading -= OnLevelStartLoading;
	}
}
