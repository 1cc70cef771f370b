/*
 * Composition variant that creates its footage and nested compositions through the
 * AEResourceManagerTk2d factory methods.
 */
using UnityEngine;

public class AECompositionTk2d : AEComposition
{
  public AECompositionTk2d ()
  {
  }

  protected override AEFootage CreateFootage ()
  {
    return AEResourceManagerTk2d.CreateFootage ();
  }

  protected override AEComposition CreateComposition ()
  {
    return AEResourceManagerTk2d.CreateComposition ();
  }
}
