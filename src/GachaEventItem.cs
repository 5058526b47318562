/*
 * One gacha event entry. SetGachaEvent stores the event, gives both summon buttons the currency
 * icon, titles and prices, and rebinds them to ConfirmSingleEvent and ConfirmMultipleEvent. Each
 * confirm method opens a LondonSummonConfirmDialog on a new canvas with the single or multiple
 * button type. Both return silently while TimeManager reports that it is not updated.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaEventItem : MonoBehaviour {
    /// <summary>
    /// Null until SetGachaEvent runs, so gachaEventID must not be read before then.
    /// </summary>
    public GachaEventVO gachaEvent { get; private set; }

    public GameObject eventDateContainer;
    public Text eventDate;
    public Image eventPoster;
    public Text info;
    public GameObject characterList;

    public ImageDialogButton singleGachaButton;
    public ImageDialogButton multipleGachaButton;
    public Text singleGachaPriceText;
    public Text multipleGachaPriceText;
    
    public string gachaEventID
    {
        get
        {
            return gachaEvent.event_id;
        }
    }
    /// <summary>
    /// Holds the most recently opened confirm dialog; each click replaces it.
    /// </summary>
    private LondonSummonConfirmDialog summonConfirmDialog;

    public static GachaEventItem CreateObject(GameObject parent)
    {
        GachaEventItem eventItem = Util.CreatePrefab<GachaEventItem>("DarkItemGachaEvent",parent.transform);
        
        return eventItem;
	}

    public void SetGachaEvent(GachaEventVO gachaEvent)
    {
        this.gachaEvent = gachaEvent;

        // Both buttons use one icon, looked up from the event's single currency_type.
        Sprite priceIcon = SpriteManager.Instance.GetItemSprite(gachaEvent.currency_type);

        singleGachaButton.image.sprite = priceIcon;
        multipleGachaButton.image.sprite = priceIcon;

        singleGachaButton.SetTitle(Util.GetWord("summon_single_button", "Summon"));
        multipleGachaButton.SetTitle(Util.GetWord("summon_multiple_button", "10 Time Summon"));

        singleGachaPriceText.text = gachaEvent.currency_price.ToString();
        multipleGachaPriceText.text = gachaEvent.currency_price_multi.ToString();
        
        // Clearing before adding keeps one handler per button when the item is set up again.
        singleGachaButton.button.onClick.RemoveAllListeners();
        singleGachaButton.button.onClick.AddListener(ConfirmSingleEvent);

        multipleGachaButton.button.onClick.RemoveAllListeners();
        multipleGachaButton.button.onClick.AddListener(ConfirmMultipleEvent);
    }

    public void ConfirmSingleEvent()
    {
        // Blocks summoning until the time manager is updated, and shows the player nothing.
        if (!Singleton<TimeManager>.Instance.IsUpdated())
        {
            return;
        }

        summonConfirmDialog = LondonSummonConfirmDialog.Init(Singleton<DialogManager>.Instance.CreateCanvas(true), gachaEvent, LondonSummonConfirmDialog.GachaButtonType.Single);
        summonConfirmDialog.Show();
    }

    public void ConfirmMultipleEvent()
    {
        if (!Singleton<TimeManager>.Instance.IsUpdated())
        {
            return;
        }

        summonConfirmDialog = LondonSummonConfirmDialog.Init(Singleton<DialogManager>.Instance.CreateCanvas(true), gachaEvent, LondonSummonConfirmDialog.GachaButtonType.Multiple);
        summonConfirmDialog.Show();
    }
}
