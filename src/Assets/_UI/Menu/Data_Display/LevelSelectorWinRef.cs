/*
 * Empty component with no members; it adds no behaviour to its GameObject.
 */
using UnityEngine;
using Sirenix.OdinInspector;



public class LevelSelectorWinRef : MonoBehaviour
{

}
