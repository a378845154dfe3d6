/*
 * Keeps its GameObject active only while lifeLevel is unlocked, or only while it is locked when
 * reversed is set. Rechecked at Start and on every life-level change.
 */
using UnityEngine;

public class LifeLevelEnable : MonoBehaviour {
	public int lifeLevel = 0;
	public bool reversed = false;

	void Start()
	{
		GameManager.Instance.OnLifeLevelChange += (obj) =>
		{
			CheckLifeLevel();
		};

		CheckLifeLevel();
	}

	public void CheckLifeLevel()
	{
		GameManager game = FindObjectOfType<GameManager>();
		bool lifeLevelUnlocked = game.IsLifeLevelUnlocked(lifeLevel);

		if((!reversed && lifeLevelUnlocked) || (reversed && !lifeLevelUnlocked))
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
