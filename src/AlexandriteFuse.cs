/*
 * Holds two animation controllers, one for the alexandrite and one for the gems.
 */
using UnityEngine;

public class AlexandriteFuse : MonoBehaviour
{
    public AEAnimationControllerTk2dNew alexandrite;
    public AEAnimationControllerTk2dNew gems;
}
