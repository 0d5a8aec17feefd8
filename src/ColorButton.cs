/*
 * Hover handling for a colour button. Entering tells the owning ColorPicker about the hover and,
 * when the button has a colour, swaps colours by showing a tinted invert image and whitening the
 * button graphic; exiting hides the image and restores the button colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorButton : MonoBehaviour
{

    public ColorValue colorValues;

    [SerializeField] private Image invertImage;
    private ColorPicker colorPicker;
    private Button button;

    public Button Button { get { return button; } }

    private void Start()
    {
        button = GetComponent<Button>();
    }

    public void AttachColorPicker(ColorPicker colorPicker)
    {
        this.colorPicker = colorPicker;
    }

    public void OnPointerEnter()
    {
        // The picker is looked up among the parents when AttachColorPicker was never called.
        if(colorPicker == null)
        {
            colorPicker = GetComponentInParent<ColorPicker>();
        }

        colorPicker.OnButtonHover(this);
        // A button with no colour is ignored, as the picker ignores it.
        if (colorValues == null)
        {
            return;
        }
        invertImage.gameObject.SetActive(true);
        invertImage.color = colorValues.buttonColor;
        button.targetGraphic.color = Color.white;
    }
    public void OnPointerExit()
    {
        invertImage.gameObject.SetActive(false);
        if (colorValues != null)
        {
            button.targetGraphic.color = colorValues.buttonColor;
        }
    }
}
