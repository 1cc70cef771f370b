/*
 * Holds the alexandrite dance animation controller and the gems animation controller.
 */
using UnityEngine;

public class AlexandriteGemsDance : MonoBehaviour
{
    public AEAnimationControllerTk2dNew dance;
    public AEAnimationControllerTk2dNew gems;
}
