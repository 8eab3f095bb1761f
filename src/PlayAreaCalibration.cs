/*
 * Lets the user set four play-area corners by clicking a viewport image. It stores them as
 * fractions of the image size and draws the outline with a LineRenderer. Enabling it sends status
 * 5 and requests the current corners, which arrive through SetNewCorners; SetNewPlayArea sends the
 * edited corners back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayAreaCalibration : MonoBehaviour {

    private Vector2[] corners = new Vector2[4];

    public Image I_ViewPort;
    public LineRenderer Drawer;

    public void SetNewCorners(Vector2[] newCorners) {
        // The array is kept by reference and must hold at least four entries, since DrawPlayArea
        // reads indexes 0 to 3.
        corners = newCorners;
        DrawPlayArea();
    }

    private void OnEnable()
    {
        Drawer.enabled = true;
        MenuController.Instance.SetDSoftStatus(5);
        MenuController.Instance.GetPlayCorners();
    }

    private void OnDisable()
    {
        Drawer.enabled = false;
    }

	public void I_ViewPort_Clicked(Vector2 location)
    {
        //Image width, height
        Vector2 ImgSize = I_ViewPort.gameObject.GetComponent<RectTransform>().rect.size;

        // The click's quadrant picks the corner: low x high y sets 0, high x high y sets 1, low x
        // low y sets 2, and high x low y sets 3.
        if (location.x < ImgSize.x / 2)
        {
            if (location.y < ImgSize.y / 2)
            {
                corners[2] = NormiliseToPoint(location, ImgSize); //3
            }
            else
            {
                corners[0] = NormiliseToPoint(location, ImgSize); //1
            }
        }
        else
        {
            if (location.y < ImgSize.y / 2)
            {
                corners[3] = NormiliseToPoint(location, ImgSize); //4
            }
            else
            {
                corners[1] = NormiliseToPoint(location, ImgSize); //2
            }
        }

        DrawPlayArea();
	}

    /// <summary>
    /// For example, a click at (150, 50) in a 300×200 image gives (0.5, 0.25).
    /// </summary>
    private Vector2 NormiliseToPoint(Vector2 pos, Vector2 rect) {
        return new Vector2() {
            x = pos.x / rect.x,
            y = pos.y / rect.y
        };
    }

    public void SetNewPlayArea() {
        MenuController.Instance.SendNewPlayarea(corners);
    }

    public void DrawPlayArea() {
        Vector2 ImgSize = I_ViewPort.gameObject.GetComponent<RectTransform>().rect.size;

        List<Vector3> lrPos = new List<Vector3>();
        // The order 0, 1, 3, 2, 0 walks around the edge and repeats the first corner to close the
        // loop, rather than crossing diagonally.
        lrPos.Add(new Vector3(corners[0].x * ImgSize.x, corners[0].y * ImgSize.y, 0f));
        lrPos.Add(new Vector3(corners[1].x * ImgSize.x, corners[1].y * ImgSize.y, 0f));
        lrPos.Add(new Vector3(corners[3].x * ImgSize.x, corners[3].y * ImgSize.y, 0f));
        lrPos.Add(new Vector3(corners[2].x * ImgSize.x, corners[2].y * ImgSize.y, 0f));
        lrPos.Add(new Vector3(corners[0].x * ImgSize.x, corners[0].y * ImgSize.y, 0f));

        Drawer.positionCount = lrPos.Count;
        Drawer.SetPositions(lrPos.ToArray());
    }
    
}
