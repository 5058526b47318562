/*
 * An empty component with no fields and no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShuffleTips : MonoBehaviour
{
}
