/*
 * Tags a scene object as a report or place, linking its root transform.
 */
using UnityEngine;

public class ObjectIdentifierComponent : MonoBehaviour {

    public enum OBJECT_TYPE{
        REPORT,
        PLACE
    }

    public Transform objectRoot;
    public OBJECT_TYPE objectType;

}
