/*
 * Scrolls this object's children left every frame and wraps each one back once it passes a left
 * edge, so the bars loop endlessly.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundScoller : MonoBehaviour
{
	[SerializeField] private float _speed;

	private List<Transform> _bars = new List<Transform>();

	private void Start()
	{
		if (GameManager.Instance.ActiveLevel != null)
		{
			// The level speed times ten replaces the Inspector value; with no active level, the
			// Inspector value stays.
			_speed = GameManager.Instance.ActiveLevel.Speed * 10;
		}
		foreach (Transform bar in transform)
		{
			_bars.Add(bar);
		}
	}

	private void Update()
	{
		foreach (Transform bar in _bars)
		{
			bar.position += Vector3.left * _speed * Time.deltaTime;
			if (bar.position.x < -65f)
			{
				// Jumps 195 units, three 65-unit widths, so a bar at -66 reappears at 129.
				bar.position += Vector3.right * 65f * 3f;
			}
		}
	}
}
