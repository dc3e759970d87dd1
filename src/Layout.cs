/*
 * Holds the landscape and portrait objects swapped on orientation change.
 */
using UnityEngine;
using System;

[Serializable]
public class Layout {

    public GameObject landscape;

    public GameObject portrait;

}
