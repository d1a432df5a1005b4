/*
 * Holds layout settings for a grid of inventory slots: a slot template, the group count, slots per
 * group, spacing on both axes, and tables of sprite names.
 */
using UnityEngine;

public class UIInventorySlotGroup : MonoBehaviour
{
	public static string[] nextGroupBtnSprites = new string[]
	{
		"btn_nextgroup_0",
		"btn_nextgroup_1",
		"btn_nextgroup_2"
	};

	public static string[] slotBgSprites = new string[]
	{
		"inventory_bg_0",
		"inventory_bg_1",
		"inventory_bg_2"
	};

	public UIInventorySlot slotInst;

	public uint group_count = 3u;

	public uint slot_per_group = 5u;

	public uint gap_x_per_slot = 106u;

	public uint gap_y_per_slot = 106u;
}
