/*
 * Toggle that, on each value change, shows the pressed color or sprite while on and, when off,
 * restores the normal color or the sprite captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

class ToggleButton : Toggle
{
    Sprite normalSprite;

    protected override void Awake()
    {
        base.Awake();
        normalSprite = ((Image)targetGraphic).sprite;

        onValueChanged.AddListener(value => {
            switch (transition)
            { case Selectable.Transition.ColorTint: image.color = isOn ? colors.pressedColor : colors.normalColor; break;
                case Selectable.Transition.SpriteSwap: image.sprite = isOn ? spriteState.pressedSprite : normalSprite; break;
                default: break; }
        });
    }
}
