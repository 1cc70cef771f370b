/*
 * Adds the shop's Sortable to the room when the room is prepared. On entry, holds the event until
 * the shop's item display coroutine ends. On destroy, removes the event from the room and destroys
 * the shop object.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class ShopEvent : RoomEvent
{
    public Shop shop;

    public override void Prepare()
    {
        _room.AddSortable(shop.GetComponent<Sortable>());
    }
    
    public override IEnumerator Enter()
    {
        yield return StartCoroutine(shop.ShowItems());
    }
    
    void OnDestroy()
    {
        if (_room == null) {
            _room = GetComponentInParent<Room>();
        }

        if (_room != null && _room.onEnterRoomEvents.Contains(this)) {
            _room.onEnterRoomEvents.Remove(this);
        }

        DestroyImmediate(shop.gameObject);
    }
}
