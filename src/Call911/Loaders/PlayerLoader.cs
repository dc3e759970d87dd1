using Assets.Scripts.General;
using Call911.General;
using Call911.Managers;
using UnityEngine;

namespace Call911.Loaders
{
	public class PlayerLoader : MonoBehaviour
	{
        
    }
}
