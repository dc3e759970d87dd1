/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using Assets.Scripts.General;
using Call911.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Call911.Loaders
{
	public class Loader : MonoBehaviour
	{

	}
}
