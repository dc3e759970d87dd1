using UnityEngine;
using UnityEngine.UI;
using Call911.GUI;
using Call911.Managers;

public class AssignmentManager : BaseWindow {

	
	public Transform auto;
	// Use this for initialization
	void Start ()
    {
        transform.Find("Canvas/ReturnButton").GetComponent<Button>().onClick.AddListener(doNotBuyThis);
    }

    /// <summary>
    /// Cancels the pending purchase by removing the current infrastructure from the level data and
    /// the map, with its price paid back. It then clears the info text and hides the Auto panel.
    /// With nothing pending it does nothing.
    /// </summary>
    public void doNotBuyThis()
    {
        if (ManagmentManager.instance.getInfra == null)
            return;
        GameManager.instance.levelData.infrastructure.Remove(ManagmentManager.instance.getInfra);
        GameManager.instance.levelData.addCash(ManagmentManager.instance.getInfra.price);
        GameManager.instance.destroyObjectBase(GameManager.instance.infastructureList.Find(building => building.infrastructure == ManagmentManager.instance.getInfra));

        transform.Find("Canvas/InfoMessage/Text").GetComponent<Text>().text = string.Empty;
        auto = transform.Find("Canvas/Auto");
        if (auto.gameObject.activeSelf)
            auto.gameObject.SetActive(false);

        Debug.Log(GameManager.instance.levelData.infrastructure.Count);
    }
}
