/*
 * Component whose only method, Start, is empty.
 */
using UnityEngine;

public class iPhoneXViewComponent : MonoBehaviour
{
    public void Start()
    {
    }
}
