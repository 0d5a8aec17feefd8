using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the dropdown on this object with the translations of its terms, again on every language
/// change. The selected index is kept.
/// </summary>
public class LocalizeDropdownDravelin : MonoBehaviour
{
    [SerializeField] List<string> terms = new List<string>();

    void Awake()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateLocalization;
    }

    void OnDestroy()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateLocalization;
    }

    public void UpdateLocalization()
    {
        Dropdown dropdown = GetComponent<Dropdown>();
        dropdown.options.Clear();
        dropdown.AddOptions(terms.Select(term => Helper.GetTerm(term)).ToList());
        dropdown.RefreshShownValue();
    }
}
