using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains all of the icons used (see it as an image database)
/// </summary>
public class TextureHolder : MonoBehaviour {
    public List<Sprite> ButtonIcons = new List<Sprite>();
}
