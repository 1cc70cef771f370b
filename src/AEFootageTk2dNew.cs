// Footage of the compact controller (AEAnimationControllerTk2dNew), whose clips share one set of
// these and rebind their layers on every Play.
public class AEFootageTk2dNew : AEFootageTk2d {
}
