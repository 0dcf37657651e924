/*
 * Card UI: ShowIcon sets the icon and background sprites, tints the card with the background
 * texture's centre pixel, and hides the RightObj marker that OnRight toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class OLSelectCard : MonoBehaviour {

    public Image Icon;
    public GameObject RightObj;
    public Image Bg;


    public void ShowIcon(Sprite icon, Sprite bg) {
        Icon.sprite = icon;
        Bg.sprite = bg;
        this.GetComponent<Image>().color = bg.texture.GetPixel(bg.texture.width / 2, bg.texture.height / 2);
        OnRight(false);
    }

    public void OnRight(bool active = true) {
        RightObj.SetActive(active);
    }
}
