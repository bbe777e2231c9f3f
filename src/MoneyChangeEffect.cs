/*
 * Prepares a floating currency-change label: SetValue filters by sign, picks the currency icon,
 * chooses an up or down animation clip from the sign and the direction flags, and writes a signed
 * amount in the add or sub font; it returns false when the value's sign is disabled, leaving the
 * label blank and the icon hidden.
 */
using UnityEngine;

public class MoneyChangeEffect : MonoBehaviour
{
    public UIFont addFont;
    public UIFont subFont;
    public UILabel labelValue;
    public UISprite spriteIcon;
    public bool positiveUp = true;
    public bool negativeUp = false;
    public bool positive = true;
    public bool negative = true;

    [HideInInspector]
    public float _v;

    public bool SetValue(int v, Service.CurrencyTypes currency) {
        _v = v;
        // Zero passes both filters and is then shown as "+0" with the positive settings.
        if (v < 0 && !negative || v > 0 && !positive) {
            labelValue.text = string.Empty;
            spriteIcon.enabled = false;
            return false;
        }
        var up = false;
        switch (currency) {
            case Service.CurrencyTypes.Money:
                spriteIcon.spriteName = "coins_gui";
                break;
            case Service.CurrencyTypes.Crystals:
                spriteIcon.spriteName = "crystal_gui";
                break;
            case Service.CurrencyTypes.Stars:
            // Stars and any other currency reuse the coins sprite.
            default:
                spriteIcon.spriteName = "coins_gui";
                break;
        }
        spriteIcon.enabled = true;
        if (v < 0) {
            up = negativeUp;
        } else {
            up = positiveUp;
        }
        if (up) {
            animation.clip = animation.GetClip("money.changed.up");
        } else {
            animation.clip = animation.GetClip("money.changed.down");
        }
        var sign = "+";
        labelValue.font = addFont;
        if (v < 0) {
            sign = "-";
            labelValue.font = subFont;
        }
        labelValue.text = sign + Mathf.Abs(v);
        return true;
    }

    private Vector3 _upScale = new Vector3(1f, 1f, 1f);
    private Vector3 _downScale = new Vector3(1f, -1f, 1f);
}
