/*
 * Attaches saveGame to the click of the Button on the same GameObject. saveGame writes the current
 * level data through SaveXML.
 */
using UnityEngine;
using UnityEngine.UI;
using Call911.Managers;

public class SaveButton : MonoBehaviour {

    void Awake()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(saveGame);
    }	

    public void saveGame(){
        Call911.General.Singleton<GameManager>.instance.levelData.SaveXML();
    }
}
