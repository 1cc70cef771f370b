/*
 * Shows the level-up popup for the party member at a static index, then advances that index, so
 * each later entry shows the next member. The popup is returned to the pool afterwards.
 */
using UnityEngine;
using System.Collections;

public class TestEvent : RoomEvent
{
    /// <summary>
    /// Static, so the index carries over between instances and entries; it starts at the second
    /// party member.
    /// </summary>
    private static int partyMemberIndex = 1;
    
    public override IEnumerator Enter()
    {
        LevelUpPopup popup = ObjectPool.instance.GetObjectForType("LevelUp_Menu").GetComponent<LevelUpPopup>();

        popup.transform.parent = GUICamera.instance.anchorMiddleCenter;
        popup.transform.localPosition = new Vector3(0f, 0f, 500);
        popup.gameObject.SetActive(true);
        
        yield return StartCoroutine(popup.Show(GameController.instance.party[partyMemberIndex]));
        
        ++partyMemberIndex;
        
        ObjectPool.PoolObject2(popup.gameObject);
    }
}
