/*
 * Keeps one child tab open at a time: OpenTab activates the matching tab object, highlights its
 * button and records it as selected, while deactivating all others.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class TabGroup : MonoBehaviour
{
    [SerializeField]
    private bool setTabAtStart;
    [SerializeField, ShowIf(nameof(setTabAtStart), true)]
    private int startingTabIndex;

    private TabButton[] tabButtons;
    private TabButton selectedTabButton;
    
    /// <summary>
    /// The setter does not store value directly; OpenTab sets selectedTabButton when value's tab is
    /// found among the buttons.
    /// </summary>
    public TabButton SelectedTabButton { get => selectedTabButton; set => OpenTab(value.Tab); }

    private void Awake()
    {
        tabButtons = GetComponentsInChildren<TabButton>();

        // SelectTab matches startingTabIndex against each button's tabIndex field, not against its
        // array position.
        if (setTabAtStart && startingTabIndex >= 0 && startingTabIndex < tabButtons.Length)
        {
            SelectTab(startingTabIndex);
        }
    }

    private void OnEnable()
    {
        if (selectedTabButton != null)
        {
            // A forced reopen reapplies the active tab and its highlight after the group is
            // enabled again.
            OpenTab(selectedTabButton.Tab, true);
        }
    }

    public void OpenTab(GameObject tab, bool forceOpen = false)
    {
		// Reopening the current tab is skipped unless forced.
		if(forceOpen == false && SelectedTabButton != null && SelectedTabButton.Tab == tab)
		{
			return;
		}

        foreach (TabButton tabButton in tabButtons)
        {
            if (tabButton.Tab == tab)
            {
                tabButton.Tab.SetActive(true);
                tabButton.OnPointerEnter();
                selectedTabButton = tabButton;
            }
            else
            {
                tabButton.Tab.SetActive(false);
            }
        }
    }

    public void SelectTab(int tabButtonIndex)
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            if (tabButtons[i].tabIndex == tabButtonIndex)
            {
                OpenTab(tabButtons[i].Tab);
                break;
            }
        }
    }
}
