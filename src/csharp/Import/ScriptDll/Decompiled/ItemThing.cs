/*
 * Plain data holder pairing an item object with an integer count.
 */
using Newtonsoft.Json;
using XiaWorld;
using XiaWorld.Fight;

namespace XiaWorld;

public class ItemLocation
{
	public ItemThing item;

	public int Count;
}
