// example: the typed commands, as the Unity player's input would reach the scene: show, tap, slide, click.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// Runs one typed line on the scene; returns what it prints, or null.
    public static string Do(GameObject scene, string line)
    {
        // Empty entries are removed, so runs of spaces between words pass; a blank line gives no
        // words and returns null.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        if (words[0] == "show") return Show(scene);
        if (words.Length < 2) return "unknown command: " + line;
        // The target is found before the verb is checked, so an unknown verb on an invisible
        // object is reported as not visible rather than unknown.
        GameObject target = Find(scene, words[1]);
        if (target == null) return words[1] + " is not visible";
        // Errors below are logged and print nothing. For example, "slide S_Players" with no value
        // throws IndexOutOfRangeException, and a target without a Slider throws
        // NullReferenceException.
        try
        {
            switch (words[0])
            {
                case "tap":
                    Button button = target.GetComponent<Button>();
                    if (button == null || !button.interactable) return words[1] + " is no button that can be pressed";
                    button.onClick.Invoke();
                    return null;
                case "slide":
                    target.GetComponent<Slider>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
                    return null;
                case "click":
                    // The invariant culture makes the dot the decimal separator on any locale.
                    var click = new PointerEventData { position = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)) };
                    target.GetComponent<IPointerClickHandler>().OnPointerClick(click);
                    return null;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
        return "unknown command: " + line;
    }

    /// <summary>
    /// Lists active objects depth-first with their depths; an inactive object hides its whole
    /// subtree, because activeSelf is checked before the children. Names shared by several objects
    /// get #1, #2 in walk order and unique names get no suffix, so two visible BT_Del give BT_Del#1
    /// and BT_Del#2.
    /// </summary>
    static List<(GameObject Object, int Depth, string Name)> Visible(GameObject scene)
    {
        var list = new List<(GameObject Object, int Depth, string Name)>();
        var seen = new Dictionary<string, int>();
        void Walk(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf) return;
            seen[t.name] = seen.GetValueOrDefault(t.name) + 1;
            list.Add((t.gameObject, depth, t.name + "#" + seen[t.name]));
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), depth + 1);
        }
        Walk(scene.transform, 0);
        // This uses the final counts, so whether a name keeps its suffix depends on every visible
        // object that shares it.
        return list.ConvertAll(v => seen[v.Object.name] > 1 ? v : (v.Object, v.Depth, v.Object.name));
    }

    /// NAME, or NAME#2 for the second visible object of that name.
    public static GameObject Find(GameObject scene, string name)
    {
        foreach (var v in Visible(scene))
        {
            // A bare name matches a unique object or the #1 of a shared name; later ones need
            // their suffix, such as BT_Del#2.
            if (v.Name == name || v.Name == name + "#1") return v.Object;
        }
        return null;
    }

    static string Show(GameObject scene)
    {
        var text = new StringBuilder();
        foreach (var (g, depth, name) in Visible(scene))
        {
            text.Append(new string(' ', depth * 2)).Append(name);
            // The cast needs a RectTransform on every object. An anchorMax.x at or below 0 puts
            // the right edge at or left of the parent's left edge.
            if (((RectTransform)g.transform).anchorMax.x <= 0) text.Append(" (off-screen)");
            if (g.GetComponent<Text>() is Text label) text.Append(" \"").Append(label.text).Append('"');
            if (g.GetComponent<Image>() is Image image && image.enabled && image.sprite != null)
                text.Append($" [{image.sprite.name} {image.sprite.texture.width}x{image.sprite.texture.height}]");
            if (g.GetComponent<Button>() is Button button) text.Append(button.interactable ? " <button>" : " <button, not interactable>");
            if (g.GetComponent<Slider>() is Slider slider) text.Append(" value ").Append(slider.value);
            // The null-conditional covers objects without an AudioSource, and sources without a
            // clip are skipped.
            if (g.GetComponent<AudioSource>()?.clip is AudioClip clip) text.Append(" audio ").Append(clip.name);
            if (g.GetComponent<LineRenderer>() is LineRenderer line && line.enabled)
            {
                text.Append(" line");
                for (int i = 0; i < line.positionCount; i++) text.Append(' ').Append(line.GetPosition(i));
            }
            text.AppendLine();
        }
        return text.ToString().TrimEnd();
    }
}
