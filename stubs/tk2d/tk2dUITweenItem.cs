// Stands in for 2D Toolkit's tk2dUITweenItem (scales its button when pressed; nothing is drawn here).
using UnityEngine;

public class tk2dUITweenItem : MonoBehaviour {
}
