/*
 * Shows the level-completed title as a localized image when a sprite exists for the current
 * locale, and otherwise as two localized text lines.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCompletedTitleRenderer: MonoBehaviour
{
    public string topTextId = "gameplay_level";
    public string bottomTextId = "gameplay_completed";
    public string imageId = "level_completed";

    [Header("TextWrapper")]
    public GameObject textWrapper;
    public Text topText;
    public Text bottomText;

    [Header("ImageWrapper")]
    public GameObject imageWrapper;
    public Image image;
    public Image imageGlow;

    void Awake()
    {
        // Sprite ids append the locale, so for locale code L the ids are imageId_L and
        // imageId_glow_L.
        string imageIdLocale = this.imageId + "_" + ClientSetting.Instance.GetCurrentLocale();
        string imageGlowIdLocale = this.imageId + "_glow_" + ClientSetting.Instance.GetCurrentLocale();
        var imageSprite = SpriteManager.Instance.GetImage(imageIdLocale);
        var imageGlowSprite = SpriteManager.Instance.GetImage(imageGlowIdLocale);

        bool haveImage = (imageSprite != null);
        this.textWrapper.SetActive(!haveImage);
        this.imageWrapper.SetActive(haveImage);

        // Exactly one wrapper is active. The glow sprite is assigned only if found; otherwise the
        // glow image keeps whatever sprite it already had.
        if(haveImage) {
            this.image.sprite = imageSprite;

            if(imageGlowSprite != null) {
                this.imageGlow.sprite = imageGlowSprite;
            }
        } else {
            this.topText.text = Util.GetWord(this.topTextId, "top text");
            this.bottomText.text = Util.GetWord(this.bottomTextId, "bottom text");
        }
    }
}
