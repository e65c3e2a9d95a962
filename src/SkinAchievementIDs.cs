/*
 * An achievement id for a skin that Unity can serialize; it starts empty.
 */
using System;

[Serializable]
public class SkinAchievementIDs
{
    public string AndroidAchievementID = string.Empty;
}
