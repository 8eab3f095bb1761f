/*
 * Serializable holder of a language's text, image and audio file strings, whose constructor starts
 * every list empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LanguageContainer
{
    public List<string> Texts;

    public List<string> Images;

    public List<string> AudioFiles;

    public LanguageContainer()
    {
        this.Texts = new List<string>();

        this.Images = new List<string>();

        this.AudioFiles = new List<string>();
    }
}
