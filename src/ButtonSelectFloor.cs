/*
 * Holds only a floor code string and has no behaviour.
 */
using UnityEngine;

public class ButtonSelectFloor : MonoBehaviour
{
    public string floorString;
}
