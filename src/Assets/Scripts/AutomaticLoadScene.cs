/*
 * One second after start, loads the scene named by SceneName through a DOTween delayed call.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class AutomaticLoadScene : MonoBehaviour
{
	public string SceneName;

	void Start()
	{
		DOVirtual.DelayedCall(1f, delegate
		{
			SceneManager.LoadScene(SceneName);
		});
	}
}
