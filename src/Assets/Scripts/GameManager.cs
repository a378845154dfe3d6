/*
 * Holds the player's money and life levels, and the game's settings
 * Money is saved with the life level on each change
 */

using System;
using System.Collections.Generic;
using System.Globalization;
using UniRx;
using UnityEngine;

/// <summary>
/// Scenes casts color list indexes 0 to 4 to these values, so this order is part of the data.
/// </summary>
public enum MenuColor
{
    Background,
    Banner,
    Text,
    Button,
    Money
}

public class GameManager : MonoBehaviour
{
    [Serializable]
    public class LifeLevel
    {
        public float thresholdMoney;
    }

    [Serializable]
    public class MenuElementColor
    {
        public MenuColor menuElement;
        public Color elementColor;
    }

    private static GameManager _instance;
    /// <summary>
    /// Found on first use and cached.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameManager>();
            }
            return _instance;
        }
    }

    [Header("Life Levels")]
    public List<LifeLevel> LifeLevels = new List<LifeLevel>();

    [Header("Money")]
    public string GameMoneyFormat = "$#,0";

    [Header("Patterns")]
    public List<MenuTextualTutorials.TextualTutoPatterns> patterns = new List<MenuTextualTutorials.TextualTutoPatterns>();

    [Header("Colors")]
    public List<MenuElementColor> menuColors = new List<MenuElementColor>();
    public List<MenuElementColor> initialMenuColors = new List<MenuElementColor>();

    [Header("Characters")]
    public Transform charactersParent;

    [Header("Remote")]
    public bool useRemoteSettings;

    [Header("Version")]
    public bool TradosaureVersion = true;
    public string versionName;

    [NonSerialized] public LevelData ActiveLevel;
    [NonSerialized] public bool Pause;
    [NonSerialized] public float LevelMoneyAmount;
    [NonSerialized] public int BidCount;

    public event Action<int> OnLifeLevelChange;
    public event Action OnColorUpdated;

    private MainMenu _menu;
    private int _lifeLevel;

    public ReactiveProperty<float> Money { get; private set; }

    public CultureInfo GameCultureInfo => CultureInfo.InvariantCulture;

    public MainMenu menu
    {
        get
        {
            if (_menu == null)
            {
                _menu = FindObjectOfType<MainMenu>();
            }
            return _menu;
        }
    }

    /// <summary>
    /// Returns the last index whose threshold the money reaches, so with ascending thresholds it is
    /// the highest one reached; an empty list gives 0. With thresholds -inf, 0, 1000 and 5000, 1200
    /// money gives 2.
    /// </summary>
    public int CurrentLifeLevel
    {
        get
        {
            int lifeLevel = 0;
            for (int i = 0; i < LifeLevels.Count; i++)
            {
                if (Money.Value >= LifeLevels[i].thresholdMoney)
                {
                    lifeLevel = i;
                }
            }
            return lifeLevel;
        }
    }

    private void Awake()
    {
        // Money starts from the saved value, and the life level is recorded before subscribing.
        Money = new ReactiveProperty<float>(PlayerPrefs.GetFloat("Money", 0));
        _lifeLevel = CurrentLifeLevel;
        // UniRx sends the current value to a new subscriber, so MoneyChange also runs once here.
        // AddTo ends the subscription when this object is destroyed.
        Money.Subscribe(MoneyChange).AddTo(this);
    }

    private void MoneyChange(float money)
    {
        // Every money change is saved, but the events fire only when the life level differs from
        // the recorded one.
        SaveLifeLevel();
        if (CurrentLifeLevel != _lifeLevel)
        {
            UpdateLifeLevelUIInstant();
        }
    }

    public bool IsLifeLevelUnlocked(int lifeLevel)
    {
        return lifeLevel <= CurrentLifeLevel;
    }

    public void SaveLifeLevel()
    {
        PlayerPrefs.SetFloat("Money", Money.Value);
        PlayerPrefs.SetInt("LifeLevel", CurrentLifeLevel);
        PlayerPrefs.Save();
    }

    public void UpdateLifeLevelUIInstant()
    {
        _lifeLevel = CurrentLifeLevel;
        OnLifeLevelChange?.Invoke(_lifeLevel);
        OnColorUpdated?.Invoke();
    }

    public void NewLifeLevel()
    {
        // Setting 0 notifies MoneyChange only if money was not already 0. The explicit save and
        // update then run either way, so listeners always hear about the reset.
        Money.Value = 0;
        SaveLifeLevel();
        UpdateLifeLevelUIInstant();
    }
}
