/*
 * Parses Levels.txt from the streaming assets folder into shared lists of Pattern and LevelData
 * assets that the scene builders read. Each line splits on '|', and its first field picks the
 * kind. Pattern lines give name, family or "filler", display name and space-separated time:value
 * keys. Level lines give the level fields and comma-separated pattern names. Other lines are
 * skipped. Load clears every list first, so it can run again.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Levels
{
    public static List<Pattern> Patterns = new List<Pattern>();
    public static List<string> Families = new List<string>();
    static Dictionary<Pattern, string> _families = new Dictionary<Pattern, string>();
    public static List<LevelData> All = new List<LevelData>();

    public static LevelData Tutorial => All.First(l => l.LifeLevel == 0);

    public static Pattern Get(string name)
    {
        return Patterns.First(p => p.name == name);
    }

    public static void Load()
    {
        Patterns.Clear();
        Families.Clear();
        _families.Clear();
        All.Clear();
        foreach (var line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Levels.txt")))
        {
            var f = line.Split('|');
            if (f[0] == "pattern")
            {
                var p = ScriptableObject.CreateInstance<Pattern>();
                p.name = f[1];
                p.IsFiller = f[2] == "filler";
                p.PatternName = f[3];
                // Keys "0:0 1:2.5" become keyframes (0, 0) and (1, 2.5).
                p.Curve = new AnimationCurve(f[4].Split(' ').Select(k => k.Split(':')).Select(k => new Keyframe(F(k[0]), F(k[1]))).ToArray());
                // Families keeps non-filler families in first-seen order without duplicates, while
                // _families maps every pattern, fillers included, to field 2.
                if (!p.IsFiller && !Families.Contains(f[2]))
                {
                    Families.Add(f[2]);
                }
                _families[p] = f[2];
                Patterns.Add(p);
            }
            else if (f[0] == "level")
            {
                var l = ScriptableObject.CreateInstance<LevelData>();
                l.name = f[1];
                l.difficulty = int.Parse(f[2]);
                l.LifeLevel = int.Parse(f[3]);
                l.Speed = F(f[4]);
                l.BidTime = F(f[5]);
                l.WinRef = F(f[6]);
                l.LoosRef = F(f[7]);
                l.AlwaysDrawPattern = f[8] == "1";
                // Get throws when a name is unknown, so a level line must come after the pattern
                // lines it names.
                l.Patterns = f[9].Split(',').Select(n => (PatternBase)Get(n)).ToList();
                All.Add(l);
            }
        }
    }

    public static List<PatternBase> Family(string family)
    {
        return Patterns.Where(p => _families[p] == family).Cast<PatternBase>().ToList();
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any system locale.
    /// </summary>
    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
