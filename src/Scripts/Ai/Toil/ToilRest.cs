/*
 * An empty toil with no behaviour beyond what ToilBase provides.
 */
using KEngine;

namespace XiaWorld
{
	public class ToilRest : ToilBase
	{

		public ToilRest()
		{
			
		}
	}
}
