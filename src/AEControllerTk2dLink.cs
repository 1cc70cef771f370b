/*
 * MonoBehaviour whose constructor, Start and Update methods are all empty.
 */
using UnityEngine;

public class AEControllerTk2dLink : MonoBehaviour
{
  public AEControllerTk2dLink ()
  {
  }

  private void Start ()
  {
  }

  private void Update ()
  {
  }
}
