/*
 * On click, equips one item picked at random from the first database's item list, with random
 * quality and level; it does nothing without an equipment target or when that list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		int qualityLevels = (int)InvGameItem.Quality._LastDoNotUse;

		int id = UnityEngine.Random.Range(0, items.Count);
		InvBaseItem bi = items[id];

		InvGameItem item = new InvGameItem(id, bi);
		item.quality = (InvGameItem.Quality)UnityEngine.Random.Range(0, qualityLevels);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(item);
	}
}
