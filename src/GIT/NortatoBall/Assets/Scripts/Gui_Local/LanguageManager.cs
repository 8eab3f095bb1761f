using System.Collections.Generic;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    List<Language> languages = new List<Language>();
}
