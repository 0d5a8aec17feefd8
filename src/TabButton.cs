/*
 * A tab header that highlights on hover and selects its tab on click through the parent TabGroup.
 * Start attaches an EventTrigger with enter, exit and click entries, so these handlers are wired
 * at runtime rather than through Unity's pointer interfaces.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabButton : MonoBehaviour
{
    public int tabIndex;
    
    [Header("Button settings")]
    [SerializeField] private Button button;
    [SerializeField] private Color buttonHighlightColor;
    [SerializeField] private Color buttonNormalColor;
    
    [SerializeField, Header("Text settings")]
    private Text text;
    [SerializeField] private Color textHighlightColor;
    [SerializeField] private Color textNormalColor;
    
    [SerializeField, Header("Tab to enable")]
    private GameObject tab;
    
    public GameObject Tab => tab;
    private TabGroup tabGroup;
    
    private void Start()
    {
        // Resolved in Start, so OnPointerExit and OnPointerClick rely on Start having run.
        tabGroup = GetComponentInParent<TabGroup>();
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        
        var enterEntry = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerEnter
        };

        enterEntry.callback.AddListener((eventData) =>
        {
            OnPointerEnter();
        });

        trigger.triggers.Add(enterEntry);
        
        var exitEntry = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerExit
        };

        exitEntry.callback.AddListener((eventData) =>
        {
            OnPointerExit();
        });
        trigger.triggers.Add(exitEntry);

        
        var pressedEntry = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerClick
        };

        pressedEntry.callback.AddListener((eventData) =>
        {
            OnPointerClick();
        });
        trigger.triggers.Add(pressedEntry);
    }

    private void OnPointerClick()
    {
        // Assigning SelectedTabButton goes through TabGroup.OpenTab, which activates this tab,
        // highlights it and records it as selected.
        if (tabGroup.SelectedTabButton == null)
        {
            tabGroup.SelectedTabButton = this;
            return;
        }
        
        // The previous selection loses its highlight by force before switching; clicking the tab
        // that is already selected does nothing.
        if(tabGroup.SelectedTabButton != this)
        {
            tabGroup.SelectedTabButton.OnPointerExit(true);
            tabGroup.SelectedTabButton = this;
            return;
        }
    }

    public void OnPointerEnter()
    {
        button.targetGraphic.color = buttonHighlightColor;
        text.color = textHighlightColor;
    }

    public void OnPointerExit(bool forceExit = false)
    {
        // The selected tab keeps its highlight when the pointer leaves, unless forceExit is
        // passed, as OnPointerClick does for the tab losing selection.
        if (forceExit || tabGroup.SelectedTabButton != this)
        {
            button.targetGraphic.color = buttonNormalColor;
            text.color = textNormalColor;
        }
    }
}
