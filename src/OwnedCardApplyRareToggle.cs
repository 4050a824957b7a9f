/*
 * Two-state toggle drawn with an on sprite and an off sprite. Setting isOn swaps the sprite at
 * once. Start resets the toggle to off, overriding any earlier value, and forwards the button's
 * clicks to onClick.
 */
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

public class OwnedCardApplyRareToggle : MonoBehaviour
{
    [SerializeField] private ButtonEventTrigger buttonEventTrigger;
    [SerializeField] private Image targetImage;

    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    protected bool is_on;
    public Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
	public bool isOn {
		get { return is_on; }
		set {
			this.is_on = value;
			UpdateState ();
		}
	}

	void Start()
    {
        isOn = false;
        buttonEventTrigger.onClick.AddListener(() => onClick.Invoke());
    }

    void UpdateState()
    {
        targetImage.sprite = isOn ? onSprite : offSprite;
    }
}
