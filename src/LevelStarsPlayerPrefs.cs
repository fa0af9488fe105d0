/*
 * Serializable star thresholds per level, held in an array wrapper; unset thresholds default to
 * int.MaxValue.
 */
using System;

[Serializable]
public class LevelStarsWrapper
{
    public LevelStar[] levelStars;
}
[Serializable]
public class LevelStar
{
    public int level;
    public float star1 = int.MaxValue;
    public float star2 = int.MaxValue;
    public float star3 = int.MaxValue;
}
