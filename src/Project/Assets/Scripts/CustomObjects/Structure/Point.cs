/*
 * Plain value pair of two 16-bit coordinates, X and Y, set together.
 */
using UnityEngine;

public struct Point {

    public Point(short x, short y) {
        X = x;
        Y = y;
    }

    public short X;
    public short Y;
}
