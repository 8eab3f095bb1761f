/*
 * Holds one language's texts and image paths, both lists starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class Language
{
    public List<string> Texts = new List<string>();

    public List<string> ImagePaths = new List<string>();
}
