/// <summary>
/// Effect key names passed to SoundManager.PlayFx, which compares them, ignoring case, with the
/// keys in SoundSetting.fxClipList.
/// </summary>
public class SoundFx
{
    public static readonly string Click = "Click";
    public static readonly string Negative = "Negative";
    public static readonly string Positive = "Positive";

    public static readonly string NewMessage = "NewMessage";

    public static readonly string Popup = "Popup";
    public static readonly string Cloud = "Cloud";

    public static readonly string ChestOpen = "ChestOpen";
    public static readonly string GemEarn = "GemEarn";

    public static readonly string StaminaFull = "StaminaFull";
    public static readonly string StaminaFilling = "StaminaFilling";
}
