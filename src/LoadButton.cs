/*
 * Attaches loadGame to the click of the Button on the same GameObject. loadGame checks for a save
 * file at a path relative to the working directory.
 */
using UnityEngine;
using UnityEngine.UI;
using Call911.Managers;

public class LoadButton : MonoBehaviour {
    void Awake()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(loadGame);
    }	
	
	public void loadGame(){
        if (System.IO.File.Exists("Assets/Resources/saveLevelData.txt")){
        }
	}
}
