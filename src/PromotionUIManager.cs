/*
 * Runs one promotion sequence after startup: daily reward, then any pending carrier promo, then
 * the next offer. Before each step it waits until no dialog, unfinished tutorial or screen
 * transition is in the way. The running coroutine is kept in promotionRoutine, so only one
 * sequence runs at a time. Init can start a new one once the last has ended.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class PromotionUIManager : Singleton<PromotionUIManager>
{
    /// <summary>
    /// Non-null while a sequence is running; it is cleared at the end of the routine and in
    /// OnDestroy.
    /// </summary>
    private Coroutine promotionRoutine;

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        if (promotionRoutine != null)
        {
            return;
        }

        promotionRoutine = StartCoroutine(PromotionRoutineBody());
    }

    private IEnumerator PromotionRoutineBody()
    {
        // The one-second delay gives the scene time to open its own dialogs, which the wait below
        // then detects.
        yield return new WaitForSeconds(1);

        // The wait is repeated before each step because the dialog opened by the step before
        // blocks the next one until it closes.
        yield return StartCoroutine(WaitDialogAndTutorialInActive());

        if (Singleton<DailyRewardService>.Instance.HasNewRewards)
        {
            ShowDailyRewardDialog();
        }

        yield return StartCoroutine(WaitDialogAndTutorialInActive());

        if (ApiHandleService<PromoService>.Instance.HasPendingRewards)
        {
            ShowCarrierSpecificPromo();
        }

        yield return StartCoroutine(WaitDialogAndTutorialInActive());

        BaseOfferVO nextOffer = Singleton<BaseOfferService>.Instance.GetNextOffer();
        if (nextOffer != null)
        {
            OpenOfferDialog(nextOffer);
        }

        // Cleared so a later Init call can start a new sequence.
        promotionRoutine = null;
    }

    private IEnumerator WaitDialogAndTutorialInActive()
    {
        while (IsDialogOrTutorialActive())
        {
            // Polls once per second; if a dialog or transition never clears, the sequence waits
            // without limit.
            yield return new WaitForSeconds(1f);
        }
    }

    private bool IsDialogOrTutorialActive()
    {
        // The tutorial counts as active until the lesson with the configured last id is finished,
        // so promos never show during onboarding.
        return Utilities.IsDialogOpened()
               || !ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId)
               || !Singleton<TransitionController>.Instance.IsCleared();
    }

    public void ShowDailyRewardDialog()
    {
        LondonDailyRewardDialog dialog = LondonDailyRewardDialog.Init(Utilities.GetDS());
        dialog.Show();
    }

    public void ShowCarrierSpecificPromo()
    {
        // Each call shows one pending reward; the dialog's action calls this method again, so
        // rewards are shown one after another until GetPendingReward returns null.
        PromotionVO reward = ApiHandleService<PromoService>.Instance.GetPendingReward();
        if (reward == null)
        {
            return;
        }

        string header = Util.GetWord("reward2_header", "You got a gift!");
        string desc = Util.GetWord("carrier_reward_desc", "As {0} customer, the free special promo item,\n[{1} {2}], is now in your inventory!");
        string hardCurrency = Util.GetWord("hard_currency_units", "Gems");
        // {0} is the carrier name, {1} is the reward's itemdata, and {2} is the localized
        // hard-currency word.
        desc = string.Format(desc, CellularOperator.GetOperatorName(), reward.itemdata, hardCurrency);

        UnityAction action = delegate
        {
            PlayerCurrencyRO playerCurrency = ApiHandleService<PlayerService>.Instance.player.balance;
            if (Singleton<BalanceService>.Instance.currencies.ContainsKey(reward.item))
            {
                int addition = Singleton<BalanceService>.Instance.GetBalance(reward.item);
                // A clone is changed so the event gets both the old and the new balance; the
                // hard-currency value rises by the balance BalanceService reports for the reward
                // item.
                PlayerCurrencyRO newCurrency = playerCurrency.Clone();
                newCurrency.hard_currency = newCurrency.hard_currency + addition;
                CSharpSingleton<PlayerEventService>.Instance.RaiseHardCurrencyUpdated(playerCurrency, newCurrency);
            }

            ShowCarrierSpecificPromo();
        };

        SimpleMessageDialog.ShowRewardDialog(header, desc, "hard_currency", action);

        // The reward is removed right after the dialog opens, before the user taps, so the call
        // made from the action gets the next reward, not this one.
        ApiHandleService<PromoService>.Instance.RemoveRewardFromPending(reward);
    }

    public void OpenOfferDialog(BaseOfferVO offer)
    {
        LondonBaseOfferDialog dialog = LondonBaseOfferDialog.Init(Utilities.GetDS());
        LondonBaseOfferDialogController ldc = dialog.GetOrAddComponent<LondonBaseOfferDialogController>();
        ldc.InitDialog(dialog, offer);
    }

    void OnDestroy()
    {
        if (promotionRoutine != null)
        {
            StopCoroutine(promotionRoutine);
            promotionRoutine = null;
        }
    }
}
