// Small helpers for building scene objects in code, as the editor would lay them out.
using UnityEngine;
using UnityEngine.UI;

public static class SceneBuilder
{
    public static GameObject Node(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Node<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Node(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// A text; one given a text shows it localized, with the text as its key.
    /// </summary>
    public static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Node<Text>(name, parent);
        label.text = text;
        if (text != "")
        {
            label.gameObject.AddComponent<LocalizationEditor.LELocalize>().localized_string_key = text;
        }
        return label;
    }

    /// <summary>
    /// A button with its label as a child Text.
    /// </summary>
    public static Button LabelledButton(string name, Transform parent, string text = "", bool active = true)
    {
        Button button = Node<Button>(name, parent, active);
        Label("Text", button.transform, text);
        return button;
    }
}
