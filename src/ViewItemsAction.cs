/*
 * Data-only action holding closed and open icon names and an open flag.
 */
using UnityEngine;
using GameActions;

public class ViewItemsAction :Action
{
	public string spriteIconNameClosed;
	public string spriteIconNameOpen;
	public bool isOpen = false;

	public ViewItemsAction()
	{

	}
}
