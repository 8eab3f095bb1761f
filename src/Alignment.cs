/*
 * Nine anchor positions combining top, middle or bottom with left, center or right.
 */
using UnityEngine;

public enum Alignment {
    TopLeft,
    TopCenter,
    TopRight,
    MiddleLeft,
    MiddleCenter,
    MiddleRight,
    BottomLeft,
    BottomCenter,
    BottomRight
}
