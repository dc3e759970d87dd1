/*
 * Declares a PlayerBase-bound component class that adds no members.
 */
using Call911.General;
using UnityEngine;
using Pathfinding;
using UnityEngine.UI;
using Call911.GameLogic;

namespace Call911.Player { 
    public class PlayerResources : BaseComponent<PlayerBase>
    {
    }
}
