/*
 * Heads a group of level buttons under a shared parent: its LevelSelector siblings up to the next
 * LevelStage belong to it. Awake numbers the stage by counting earlier LevelStage siblings, pushes
 * that number into its labels and LifeLevelEnable children, shows the money threshold, and
 * collects its levels. UpdateDisplay runs again on every life-level change and whenever the main
 * menu starts loading.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelStage : MonoBehaviour {
	[Header("Index")]
	[ReadOnly]
	public int stageIndex;

	[Header("Elements")]
	public TextLocalization _textLocalization;
	public Text moneyText;
	public TextLocalization pallierText;
	public LifeLevelEnable[] _lifeLevelEnables = new LifeLevelEnable[0];

	List<LevelSelector> _stageLevels = new List<LevelSelector>();

	private void Awake()
	{
		Setup();
		GetLevels();

		GameManager.Instance.OnLifeLevelChange += (obj) =>
		{
			UpdateDisplay();
		};

		GameManager.Instance.menu.OnMainMenuStartLoading += UpdateDisplay;
		UpdateDisplay();
	}

	void GetLevels()
	{
		// Scans only the siblings after this one and stops at the next LevelStage. Children that
		// are neither a LevelSelector nor a LevelStage are skipped.
		for (int i = transform.GetSiblingIndex() + 1; i < transform.parent.childCount; i++)
		{
			if (transform.parent.GetChild(i).GetComponent<LevelSelector>() != null)
			{
				_stageLevels.Add(transform.parent.GetChild(i).GetComponent<LevelSelector>());
			}
			else if (transform.parent.GetChild(i).GetComponent<LevelStage>() != null)
			{
				break;
			}
		}

	}

	public void Setup()
	{
		int stageIndexTemp = 0;
		for (int i = 0; i < transform.parent.childCount; i++)
		{
			if(transform.parent.GetChild(i).GetComponent<LevelStage>() != null)
			{
				if(transform.parent.GetChild(i) == transform)
				{
					// Numbering starts at 1. With children Stage, Level, Level, this Stage, one
					// earlier stage is counted, so stageIndex is 2 and the name becomes "PALIER
					// 2".
					this.stageIndex = (stageIndexTemp + 1);
					break;
				}
				else
				{
					stageIndexTemp += 1;
				}
			}
		}

		name = "PALIER " + stageIndex;
		pallierText.suffix = stageIndex.ToString();

		foreach (var levelEnable in _lifeLevelEnables)
		{
			levelEnable.lifeLevel = stageIndex;
		}

		_textLocalization.suffix = stageIndex.ToString();

		var game = FindObjectOfType<GameManager>();
		// Indexes LifeLevels by the 1-based stageIndex, so stage 1 shows the threshold of
		// LifeLevels[1].
		moneyText.text = game.LifeLevels[stageIndex].thresholdMoney.ToString(game.GameMoneyFormat, game.GameCultureInfo);

		foreach (var levelEnable in _lifeLevelEnables)
		{
			levelEnable.CheckLifeLevel();
		}
	}

	void UpdateDisplay()
	{
		// Does nothing until the tutorial pref exists; before that, MainMenu keeps every level
		// hidden.
		if(!PlayerPrefs.HasKey("TutorialComplete"))
		{
			return;
		}

		if (GameManager.Instance.IsLifeLevelUnlocked(stageIndex))
		{
			foreach (var level in _stageLevels)
			{
				level.gameObject.SetActive(true);
			}
		}
		else if (GameManager.Instance.CurrentLifeLevel == (stageIndex - 1))
		{
			foreach (var level in _stageLevels)
			{
				level.gameObject.SetActive(true);
			}
		}
		else
		{
			foreach (var level in _stageLevels)
			{
				level.gameObject.SetActive(false);
			}
		}

		foreach (var levelEnable in _lifeLevelEnables)
		{
			levelEnable.CheckLifeLevel();
		}
	}

	/// <summary>
	/// Odin inspector button that re-runs Setup on every LevelStage in the scene, renumbering them
	/// after the hierarchy changes.
	/// </summary>
	[ButtonGroup("")]
	void UpdateStages()
	{
		var levelStages = FindObjectsOfType<LevelStage>();
		foreach (var element in levelStages)
		{
			element.Setup();
		}
	}
}
