/*
 * Declares NpcData, a class with no members.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld{ 
	public class NpcData
	{

	}

}
