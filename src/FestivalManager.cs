using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the active seasonal festival from the date and serves its content.
/// </summary>
public class FestivalManager : Singleton<FestivalManager>
{
    [SerializeField] private List<FestivalContentObject> festivalContentObjects = new List<FestivalContentObject>();

    [Header("Values")]
    [SerializeField] private FestivalType festivalType;

    [SerializeField] private FestivalContentObject currentFestivalContent;

    public FestivalType GetFestivalType()
    {
        return festivalType;
    }

    public bool IsCurrentlyFestival()
    {
        // FestivalType.None marks that no festival is running.
        return festivalType != FestivalType.None;
    }

    /// <summary>
    /// This will cycle through all potential festivals, returning the content of the one matching the given type
    /// </summary>
    public FestivalContentObject GetFestvialContent(FestivalType _festivalType)
    {
        for (int i = 0; i < festivalContentObjects.Count; i++)
        {
            if (festivalContentObjects[i].GetFestivalType() == _festivalType)
            {
                return festivalContentObjects[i];
            }
        }
        // null when no content object has this type, e.g. for FestivalType.None.
        return null;
    }

    public Color GetWaterColor()
    {
        // Throws when no festival content is set, so check IsCurrentlyFestival first.
        return currentFestivalContent.GetWaterColor();
    }

    #region
    public void SetFestivalType(FestivalType _festivalType)
    {
        festivalType = _festivalType;
        // This will get the selected festival.
        currentFestivalContent = GetFestvialContent(_festivalType);
    }

    public void SetupFestival(DateTime _today)
    {
        // The first matching entry wins, so list order decides overlaps; if none match, the type
        // stays as it was.
        for (int i = 0; i < festivalContentObjects.Count; i++)
        {
            // Month and day are compared together as one date; a window whose end comes before its
            // start, e.g. start 12/20, end 1/5, wraps over the new year.
            int todayKey = _today.Month * 100 + _today.Day;
            int startKey = festivalContentObjects[i].GetStartMonth() * 100 + festivalContentObjects[i].GetStartDay();
            int endKey = festivalContentObjects[i].GetEndMonth() * 100 + festivalContentObjects[i].GetEndDay();
            if (startKey <= endKey ? (todayKey >= startKey && todayKey <= endKey) : (todayKey >= startKey || todayKey <= endKey))
            {
                SetFestivalType(festivalContentObjects[i].GetFestivalType());
                return;
            }
        }
    }
    #endregion
}
