/*
 * Asset holding an andriodPublickey string and a list of DorretraIAPConfigItem entries; a new
 * asset starts with one default-constructed item.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dorretra.Config
{
	public class DorretraUnityIAPConfig : ScriptableObject
	{
		public string andriodPublickey = string.Empty;

		public List<DorretraIAPConfigItem> iapItemList = new List<DorretraIAPConfigItem>() { new DorretraIAPConfigItem() };





	}//End of class
}//End of namespace
