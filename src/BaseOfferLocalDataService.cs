/*
 * Keeps offer progress records cached in memory and persists them to a local file. The list is
 * read from the file on first access and then reused. SaveOfferProgress replaces the record with a
 * matching id, or appends a new one, and rewrites the whole list to the file.
 */
using System.Collections.Generic;
using System;
 
public class BaseOfferLocalDataService : Singleton<BaseOfferLocalDataService>
{
    // common constants
    const string localSaveFile = "offers_progress";

    // private fields
    List<OfferProgressVO> offersProgress = null;

    // public methods
    public List<OfferProgressVO> GetOffersProgress()
    {
        if (offersProgress == null) offersProgress = LoadProgressFromLocalFile();
        return offersProgress;
    }

    public void SaveOfferProgress(OfferProgressVO offer)
    {
        var offersProgress = GetOffersProgress();
        // Matches by id only, so the whole stored record is replaced by the new one.
        var offerIndex = offersProgress.FindIndex(o => o.id == offer.id);
        if (offerIndex > -1)
        {
            offersProgress[offerIndex] = offer;
        }
        else
        {
            offersProgress.Add(offer);
        }
        SaveProgressToLocalFile();
    }

    // private methods
    private List<OfferProgressVO> LoadProgressFromLocalFile()
    {
        List<OfferProgressVO> progress = null;
        try
        {
            progress = Singleton<LocalDataService>.Instance.LoadSerializableFromFile<List<OfferProgressVO>>(localSaveFile);
        }
        catch (Exception ex)
        {
            // A failed load is logged, and an empty list is used instead. The next save then
            // overwrites the file with that list.
            ConsoleLog.LogError("LoadOfferProgress[Fail] > " + ex.ToString());
        }
        if (progress == null) progress = new List<OfferProgressVO>();
        return progress;
    }

    private void SaveProgressToLocalFile()
    {
        if (offersProgress == null) return;
        Singleton<LocalDataService>.Instance.SaveSerializableToFile(offersProgress, localSaveFile);
    }

    private void ClearOfferProgress()
    {
        if (offersProgress == null || offersProgress.Count == 0) return;
        offersProgress.Clear();
        Singleton<LocalDataService>.Instance.SaveSerializableToFile(offersProgress, localSaveFile);
    }
}
