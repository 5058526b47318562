/*
 * Picks promotional banner offers from the CMS config and tracks how each offer has been shown, in
 * local storage. ProcessBaseOffer keeps the CMS offers that are in their date window, of a known
 * type, unclaimed and tied to the user's country. It starts each kept offer's image download and
 * stores the result in baseOffers. GetNextOffer and GetCurrentIAPOffer only read that list, so
 * until ProcessBaseOffer runs they return null. Each offer GetNextOffer returns saves a progress
 * record, and its levels, login days and attempt count feed the filter conditions on later checks.
 */
using System.Collections.Generic;
using System.Linq;

public class BaseOfferService : Singleton<BaseOfferService>
{
    /// <summary>
    /// Result of the latest ProcessBaseOffer call, in CMS order; empty until that call, then
    /// replaced whole rather than merged.
    /// </summary>
    private List<BaseOfferVO> baseOffers = new List<BaseOfferVO>();

    public BaseOfferService()
    {
    }

    private List<BaseOfferVO> AllOffers { get { return CSharpSingleton<CMSinfoService>.Instance.cmsInfo.base_offers_banner; } }

    public void ProcessBaseOffer()
    {
        List<BaseOfferVO> offers = new List<BaseOfferVO>();
        foreach (var offer in AllOffers)
        {
            if (IsOfferEnabled(offer) && !IsOfferClaimed(offer.offer_id) && UserUtils.IsRelatesToCountry(offer.country))
            {
                // The image is only requested here; IsOfferReadyToShow later skips the offer until
                // SpriteManager holds an image under its offer_id.
                Singleton<NetworkManager>.Instance.DownloadImageFromWeb(offer.offer_id, offer.img, null, false);
                offers.Add(offer);
            }
        }

        baseOffers = offers;
    }

    public BaseOfferVO GetNextOffer()
    {
        BaseOfferVO nextOffer = null;

        // The first match in list order wins, so the CMS order sets priority among ready offers.
        foreach (var offer in baseOffers)
        {
            if (IsTimeToRunPromotion(offer))
            {
                nextOffer = offer;
                break;
            }
        }

        if (nextOffer != null)
        {
            // Each call that finds an offer saves a new progress record, raising attemptsNumber
            // and updating showDay, even if the caller never displays the offer.
            SaveOfferProgress(nextOffer);
        }

        return nextOffer;
    }

    private void SaveOfferProgress(BaseOfferVO offer)
    {
        Singleton<BaseOfferLocalDataService>.Instance.SaveOfferProgress(GetCurrentOfferProgress(offer));
    }

    private OfferProgressVO GetCurrentOfferProgress(BaseOfferVO offer)
    {
        var offerProgress = new OfferProgressVO();
        offerProgress.id = offer.offer_id;

        offerProgress.lastGameLevel = ApiHandleService<LevelService>.Instance.CurrentLevel;
        offerProgress.lastUserLevel = UserService.Instance.Level;
        // A stored record means the offer was shown before, so its initShowDay carries over and
        // the first-show day stays fixed across attempts; a first showing starts it at today's
        // login day.
        var lastLoginDays = GetLoginDaysOfOfferProgress(offer.offer_id);
        if (lastLoginDays == null)
        {
            offerProgress.initShowDay = GetTotalLoginDays();
        }
        else
        {
            offerProgress.initShowDay = (int)GetInitLoginDaysOfOfferProgress(offer.offer_id);
        }

        offerProgress.showDay = GetTotalLoginDays();
        // With no stored record this reads 0, so the first showing saves attemptsNumber 1 and the
        // next saves 2.
        offerProgress.attemptsNumber = GetAttemptsNumberProgress(offer.offer_id) + 1;

        return offerProgress;
    }

    public void FinishOfferProgress(string offerId)
    {
        var offerProgress = GetOfferProgress(offerId);
        // Without a record saved by GetNextOffer nothing is written, and the offer does not count
        // as claimed locally.
        if (offerProgress != null)
        {
            offerProgress.isFinished = true;
            Singleton<BaseOfferLocalDataService>.Instance.SaveOfferProgress(offerProgress);
        }
    }

    private int GetTotalLoginDays()
    {
        // Takes the floor of the stat and adds one, so 4.7 gives 5 and a stat of 0 maps to day 1.
        return (int)UnityEngine.Mathf.FloorToInt(ApiHandleService<PlayerService>.Instance.player.stat.total_login_days) + 1;
    }

    private bool IsTimeToRunPromotion(BaseOfferVO offer)
    {
        if (!IsOfferReadyToShow(offer))
            return false;
        if(IsOfferClaimed(offer.offer_id))
            return false;
        if(!CheckOfferRestrictions(offer))
            return false;

        return true;
    }

    private bool IsOfferEnabled(BaseOfferVO currentOffer)
    {
        // MinValue marks an unset bound; a start time still ahead of game time disables the offer.
        if(currentOffer.date_start != System.DateTime.MinValue && (currentOffer.date_start - Singleton<TimeManager>.Instance.GetGameTime()).TotalMilliseconds > 0)
        {
            return false;
        }

        // An end time already behind game time also disables the offer.
        if (currentOffer.date_end != System.DateTime.MinValue && (currentOffer.date_end - Singleton<TimeManager>.Instance.GetGameTime()).TotalMilliseconds < 0)
        {
            return false;
        }

        if (currentOffer.Type == BaseOfferVO.OfferType.UnKnown)
            return false;

        return true;
    }

    private bool IsOfferReadyToShow(BaseOfferVO currentOffer)
    {
        if (SpriteManager.Instance.GetImage(currentOffer.offer_id, false) == null)
            return false;

        return true;
    }

    private bool CheckOfferRestrictions(BaseOfferVO offer, bool isOfferPermanent = false)
    {
        BaseOfferFilter filter = new BaseOfferFilter();
        filter.showCurrentOfferPermanently = isOfferPermanent;
        filter.Reset();
        // Each condition pairs the CMS requirement with the value saved at the last showing (null
        // if never shown) and the current value; only the login-days condition also gets the
        // first-show day.
        filter.AddCondition(offer.UserLevel, GetUserLevelOfOfferProgress(offer.offer_id), UserService.Instance.Level, null);
        filter.AddCondition(offer.GameLevel, GetGameLevelOfOfferProgress(offer.offer_id), ApiHandleService<LevelService>.Instance.CurrentLevel, null);
        filter.AddCondition(offer.ShowDays, GetLoginDaysOfOfferProgress(offer.offer_id), GetTotalLoginDays(), GetInitLoginDaysOfOfferProgress(offer.offer_id));
        return filter.IsOfferPassFilter();
    }

    public BaseOfferVO GetCurrentIAPOffer()
    {
        BaseOfferVO iapOffer = null;
        foreach (var offer in baseOffers)
        {
            // Unlike GetNextOffer, this does not check that the image is loaded, runs the
            // restrictions in permanent mode and saves no progress.
            if (offer.Type == BaseOfferVO.OfferType.IAP && !IsOfferClaimed(offer.offer_id) && CheckOfferRestrictions(offer, true))
            {
                iapOffer = offer;
                break;
            }
        }

        return iapOffer;
    }

    public string GetCurrentIAPOfferId()
    {
        string iapId = null;

        BaseOfferVO offer = Singleton<BaseOfferService>.Instance.GetCurrentIAPOffer();

        if (offer != null)
        {
            iapId = offer.offer_id;
        }
        
        return iapId;
    }

    private int? GetUserLevelOfOfferProgress(string offer_id)
    {
        var offerProgress = GetOfferProgress(offer_id);
        if (offerProgress != null)
        {
            return offerProgress.lastUserLevel;
        }

        return null;
    }

    private int? GetGameLevelOfOfferProgress(string offer_id)
    {
        var offerProgress = GetOfferProgress(offer_id);
        if (offerProgress != null)
        {
            return offerProgress.lastGameLevel;
        }

        return null;
    }

    private int? GetLoginDaysOfOfferProgress(string offer_id)
    {
        var offerProgress = GetOfferProgress(offer_id);
        if (offerProgress != null)
        {
            return offerProgress.showDay;
        }

        return null;
    }

    private int? GetInitLoginDaysOfOfferProgress(string offer_id)
    {
        var offerProgress = GetOfferProgress(offer_id);
        if (offerProgress != null)
        {
            return offerProgress.initShowDay;
        }

        return null;
    }

    private int GetAttemptsNumberProgress(string offer_id)
    {
        var offerProgress = GetOfferProgress(offer_id);
        if (offerProgress != null)
        {
            return offerProgress.attemptsNumber;
        }

        return 0;
    }

    private OfferProgressVO GetOfferProgress(string offer_id)
    {
        var offersProgress = Singleton<BaseOfferLocalDataService>.Instance.GetOffersProgress();
        // Returns the first record whose id matches, or null when there is none.
        var result = offersProgress.FirstOrDefault(offer =>
        {
            return offer.id == offer_id;
        });

        return result;
    }

    public bool IsOfferClaimed(string offerId)
    {
        var claimedOffers = GetClaimedOffers();
        // An offer counts as claimed if its id is in the player's server list or in a finished
        // local progress record.
        return claimedOffers.Contains(offerId);
    }

    public List<string> GetClaimedOffersFromUserData()
    {
        List<string> claimedOffers = ApiHandleService<PlayerService>.Instance.player.claimed_offers;
        return claimedOffers;
    }

    public List<string> GetClaimedOffersFromLocalData()
    {
        var offersProgress = Singleton<BaseOfferLocalDataService>.Instance.GetOffersProgress();
        List<string> claimedOffers = new List<string>();
        if (offersProgress != null)
        {
            foreach (var offer in offersProgress)
            {
                if (offer.isFinished)
                {
                    claimedOffers.Add(offer.id);
                }
            }
        }
        return claimedOffers;
    }

    private List<string> GetClaimedOffers()
    {
        // Concat keeps an id found in both sources twice, which does not change the membership
        // check in IsOfferClaimed.
        var claimedOffers = GetClaimedOffersFromUserData().Concat(GetClaimedOffersFromLocalData()).ToList<string>();
        return claimedOffers;
    }
}
