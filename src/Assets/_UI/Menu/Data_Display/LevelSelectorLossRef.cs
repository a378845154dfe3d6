/*
 * Empty component with no members; it adds no behaviour to its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DG.Tweening;


public class LevelSelectorLossRef : MonoBehaviour
{

}
