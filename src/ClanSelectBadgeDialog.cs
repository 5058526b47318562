/*
 * Lists one button per clan badge, rebuilt each time the dialog is shown, and reports the chosen
 * badge through BadgeClickEvent before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ClanSelectBadgeDialog : InfinityVerticalList
{
    public delegate void BadgeHandler(int badgeIndex);
    public event BadgeHandler BadgeClickEvent;

    public static ClanSelectBadgeDialog Init(MainDialogsSet ds)
    {
        return InfinityDialogAbstractClass.Init<ClanSelectBadgeDialog>("LondonSimpleDarkDialog", ds, "DarkClanSelectBadgeDialog");
    }

    protected override void Showing()
    {
        base.Showing();
        FillDialog();
    }

    void FillDialog()
    {
        int badgesAmount;
        BaseAppConfig.SpriteData data = AppConfig.Instance.SpriteSettings;
        badgesAmount = data.badgesAmount;

        EraseList(list.transform);

        // Badge indices run from 1 to badgesAmount; an amount of 3 gives buttons 1, 2 and 3, and
        // zero leaves the list empty.
        for(int i = 1; i <= badgesAmount; i++)
        {
            ImageDialogButton button = ImageDialogButton.CreateObject(list);
            button.image.sprite = ClanUtils.GetBadgeSpriteByIndex(i);
            button.title.gameObject.SetActive(false);

            // Each closure gets its own copy; capturing i directly would make every button report
            // badgesAmount + 1.
            int currentBadgeIndex = i;

            button.button.onClick.AddListener(() =>
            {
                BadgeClickEvent(currentBadgeIndex);
                Back();
            });
        }
    }
}
