/*
 * Declares an empty medical squad type with a parameterless constructor.
 */
using UnityEngine;
using Call911.GameLogic;
using System.Xml.Serialization;

namespace Call911.GameLogic
{
    public class MedicalSquad
    {
        public MedicalSquad()
        {
        }
    }
}
