using UnityEngine;
using System.Xml.Serialization;
using Call911.Managers;

namespace Call911.Loaders
{
	public class MapLoader : MonoBehaviour
	{
		
	}
}
