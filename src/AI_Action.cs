/*
 * Empty ScriptableObject base from which AI action assets, such as the movement action, derive.
 */
using UnityEngine;

public class AI_Action : ScriptableObject
{
}
