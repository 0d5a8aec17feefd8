/*
 * Shows the static STEAMKEY in a text element. If the text is non-empty, the text jumps every
 * jumpInterval seconds to a randomly chosen anchor; with no key, the object disables itself.
 * STEAMKEY must be set before Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SteamKeyJumper : MonoBehaviour
{
    public static string STEAMKEY;

    public Text textComponent;
    public RectTransform rect;

    public float jumpInterval;

    public RectTransform[] jumpPositions;

    private void Start()
    {
        textComponent.text = STEAMKEY;
        if (!string.IsNullOrEmpty(textComponent.text)) { StartCoroutine(Jump()); } else { gameObject.SetActive(false); }
    }

    private IEnumerator Jump()
    {
        while(true)
        {
            // Integer Random.Range excludes its upper bound, so every index is valid; the same
            // spot can come up twice in a row.
            rect.position = jumpPositions[UnityEngine.Random.Range(0, jumpPositions.Length)].position;
            yield return new WaitForSeconds(jumpInterval);
        }
    }
}
